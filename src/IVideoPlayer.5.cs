/*
 * Disposable archive player. Play starts playback in a direction and at a speed, with options for
 * frame skipping, sound and buffered frames. RequestNextFrames and GetNextFrames take the same
 * options; GetNextFrames also takes a timeout in milliseconds and a group id and returns a
 * referenced frame. FindVideoFrame and FindFragments search by time, and three flags report
 * status.
 */
using System;
using Gardalor.NewArchive;

public interface IVideoPlayer : IDisposable
{
    void FindVideoFrame(DateTime findTime);

    /// <summary>
    /// By default there is no start time, no I-frame-only mode, no single-frame mode and nearest
    /// search.
    /// </summary>
    void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);

    bool IsPlaying { get; }

    void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

    bool IsBuffering { get; }

    ReferencedFrame GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

    void Stop();

    bool HasMoreFrames { get; }

    void FindFragments(DateTime fromTime, DateTime toTime);
}
