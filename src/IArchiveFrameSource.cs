/*
 * Archive frame source that resets or seeks its position and returns the current frame. It takes
 * frames back or queues them, searches fragments in a time range, and finds frames.
 */
using System;
using Gardalor.NewArchive;

public interface IArchiveFrameSource : IDisposable
{
    void Reset();
    FrameResult2 GetCurrentFrame();
    void ReturnFrame(FrameResult2 frame);
    void QueueFrame(FrameResult2 frame);
    void SeekTo(DateTime time);
    void FindFragments(DateTime fromTime, DateTime toTime);

    /// <summary>
    /// By default the search is the nearest frame with no start time, and it applies no
    /// I-frame-only or single-frame restriction.
    /// </summary>
    FrameResult2 FindFrame(bool forward, double speed,
        bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId,
        SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = default,
        bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
}
