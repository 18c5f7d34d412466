/*
 * Disposable archive playback contract. Play starts playback in a given direction and at a given
 * speed, and RequestNextFrames asks for more frames but returns nothing. GetNextFrames returns a
 * FrameBatch within a timeout in milliseconds. IsPlaying, IsBuffering and IsStreaming report
 * progress, and Stop ends playback.
 */
using Gardalor.NewArchive;
using System;

public interface IVideoPlayer : IDisposable
{
    void FindVideoFrame(DateTime findTime);

    void Play(
        bool forward,
        double speed,
        bool canSkipFrames,
        bool loadSound,
        int maxBufferedFrames,
        DateTime? startTime = default,
        bool forceOnlyIFrames = false,
        bool forceOnlyIFromDb = false,
        bool oneVideoFrameOnly = false,
        SearchTypes searchType = SearchTypes.Nearest);

    bool IsPlaying { get; }

    /// <summary>
    /// Takes Play's options plus a cap on sequential commands. Its optional parameters put
    /// searchType before startTime, unlike Play, so pass them by name.
    /// </summary>
    void RequestNextFrames(
        bool forward,
        double speed,
        bool canSkipFrames,
        bool loadSound,
        int maxSequentialCommands,
        int maxBufferedFrames,
        SearchTypes searchType = SearchTypes.Nearest,
        DateTime? startTime = default,
        bool forceOnlyIFrames = false,
        bool forceOnlyIFromDb = false,
        bool oneVideoFrameOnly = false);

    bool IsBuffering { get; }

    /// <summary>
    /// Adds a timeout in milliseconds and a group id. Its optional parameters follow the order used
    /// by RequestNextFrames, not the one used by Play.
    /// </summary>
    FrameBatch GetNextFrames(
        bool forward,
        double speed,
        bool canSkipFrames,
        bool loadSound,
        int maxBufferedFrames,
        int timeoutMs,
        Guid groupId,
        SearchTypes searchType = SearchTypes.Nearest,
        DateTime? startTime = default,
        bool forceOnlyIFrames = false,
        bool forceOnlyIFromDb = false,
        bool oneVideoFrameOnly = false);

    void Stop();

    bool IsStreaming { get; }

    /// <summary>
    /// Searches for fragments between two times, separately from frame playback.
    /// </summary>
    void FindFragments(DateTime fromTime, DateTime toTime);
}
