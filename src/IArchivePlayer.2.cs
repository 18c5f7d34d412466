/*
 * Controls archive playback with Play and Stop, tracked by IsPlaying. RequestNextFrames is paired
 * with the IsRequestPending flag, and GetNextFrames is a direct call bounded by timeoutMs and
 * tagged with a group id. FindVideoFrame is reflected by IsSearching.
 */
using System;
using Gardalor;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchivePlayer : IDisposable
{
    void Stop();

    /// <summary>
    /// Here searchType comes last, after startTime and the force flags.
    /// </summary>
    void Play(bool forward, double speed, bool canSkipFrames, bool loadSound,
        int maxBufferedFrames, DateTime? startTime = default,
        bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false,
        bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);

    bool IsPlaying { get; }

    /// <summary>
    /// Unlike Play, this takes maxSequentialCommands, and searchType comes before startTime.
    /// Positional calls therefore cannot be copied between the two methods.
    /// </summary>
    void RequestNextFrames(bool forward, double speed, bool canSkipFrames,
        bool loadSound, int maxSequentialCommands, int maxBufferedFrames,
        SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = default,
        bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false,
        bool oneVideoFrameOnly = false);

    bool IsRequestPending { get; }

    /// <summary>
    /// Parameter order matches IArchiveFrameSource.FindFrame.
    /// </summary>
    FrameResult2 GetNextFrames(bool forward, double speed,
        bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs,
        Guid groupId,
        SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = default,
        bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false,
        bool oneVideoFrameOnly = false);

    void FindVideoFrame(DateTime findTime);
    bool IsSearching { get; }
    void FindFragments(DateTime fromTime, DateTime toTime);
}
