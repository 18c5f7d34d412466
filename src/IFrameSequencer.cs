/*
 * Disposable sequencer of archive frames: frames are applied, removed, taken next or found with
 * playback options, and its position moves by seeking to a time or a range.
 */
using System;

public interface IFrameSequencer : IDisposable
{
    void Shutdown();
    FrameRequestDataWithLink GetNextFrame();
    void ApplyFrame(FrameRequestDataWithLink frame);
    void RemoveFrame(FrameRequestDataWithLink frame);
    void SeekTo(DateTime time);
    void SeekRange(DateTime from, DateTime to);
    /// <summary>
    /// When left unset, the optional parameters give a Nearest search, no start time, and all three
    /// force flags off.
    /// </summary>
    FrameRequestDataWithLink FindFrame(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
}
