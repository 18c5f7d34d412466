/*
 * Disposable archive player contract. A single frame can be sought by time, playback started with
 * direction, speed and buffering options, frames requested or fetched in batches, playback
 * stopped, and fragments listed for a time range.
 */
using System;
using Gardalor;
using Gardalor.NewArchive;

public interface IVideoPlayer : IDisposable
{
    void FindVideoFrame(DateTime findTime);

    void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames,
        DateTime? startTime = null,
        bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false,
        SearchTypes searchType = SearchTypes.Nearest);

    bool IsPlaying { get; }

    /// <summary>
    /// Unlike GetNextFrames, this returns nothing, and it adds a cap on sequential commands.
    /// </summary>
    void RequestNextFrames(bool forward, double speed, bool canSkipFrames,
        bool loadSound, int maxSequentialCommands, int maxBufferedFrames,
        SearchTypes searchType = SearchTypes.Nearest,
        DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false,
        bool oneVideoFrameOnly = false);

    bool IsBuffering { get; }

    /// <summary>
    /// Returns a FrameMessage and, unlike RequestNextFrames, takes a timeout in milliseconds and a
    /// group Guid.
    /// </summary>
    FrameMessage GetNextFrames(bool forward, double speed, bool canSkipFrames,
        bool loadSound,
        int maxBufferedFrames, int timeoutMs, Guid groupId,
        SearchTypes searchType = SearchTypes.Nearest,
        DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false,
        bool oneVideoFrameOnly = false);

    void Stop();


    bool IsStopped { get; }
    void FindFragments(DateTime fromTime, DateTime toTime);
}
