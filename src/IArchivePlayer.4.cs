/*
 * Contract for stepping through archived frames. SeekTo and SeekRange set the position,
 * GetCurrentFrame and SearchFrame return FrameResult objects, and ShowFrame and ReleaseFrame take
 * a frame back.
 */
using System;
using Gardalor.NewArchive;

public interface IArchivePlayer : IDisposable
{
    void Reset();
    FrameResult GetCurrentFrame();
    void ShowFrame(FrameResult frame);
    void ReleaseFrame(FrameResult frame);
    void SeekTo(DateTime time);
    void SeekRange(DateTime from, DateTime to);
    FrameResult SearchFrame(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
}
