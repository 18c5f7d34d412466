/*
 * Contract for positioning within an archive. It covers rewinding, getting the first or last
 * frame, seeking to or before a frame or to a time, and limiting the range. It also searches for
 * nearest or previous frames, filtered by video or audio, speed, direction, key frames, size and
 * channel, with optional limit, gap and read-mode flags.
 */
using Gardalor.NewArchive;
using System;

public interface IArchiveNavigator : IDisposable
{
    void Rewind();
    FrameRequestDataWithLink GetFirstFrame();
    FrameRequestDataWithLink GetLastFrame();
    void SeekTo(FrameRequestDataWithLink frame);
    void SeekBefore(FrameRequestDataWithLink frame);
    void SeekToTime(DateTime time);
    void SetRange(DateTime startTime, DateTime endTime);
    FrameRequestDataWithLink FindNearestFrame(bool isVideo, double speed, bool forward, bool keyFramesOnly, int width, int height, Guid channelId, SearchTypes searchType = SearchTypes.Nearest, DateTime? limitTime = null, bool includeCurrent = false, bool skipGaps = false, bool randomRead = false);
    FrameRequestDataWithLink FindPreviousFrame(bool isVideo, double speed, bool forward, bool keyFramesOnly, int width, int height, Guid channelId, SearchTypes searchType = SearchTypes.Nearest, DateTime? limitTime = null, bool includeCurrent = false, bool skipGaps = false, bool randomRead = false);
    bool HasFrames();
}
