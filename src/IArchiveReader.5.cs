/*
 * Reads archive frames for a session. It can reset, start or stop reading for a message, seek a
 * frame at a time, search fragments in a range and read frames with playback options, and it
 * exposes the current frame.
 */
using Gardalor.NewArchive;
using System;

public interface IArchiveReader : IDisposable
{
    void Reset();
    FrameMessage GetCurrentFrame();

    void StartReading(FrameMessage message);
    void StopReading(FrameMessage message);

    void FindFrameAt(System.DateTime time);
    void FindFragmentsBetween(System.DateTime from, System.DateTime to);

    FrameMessage ReadFrameWithOptions(bool isForward, double speed, bool startVideoOnly, bool findClosestVideoFrame, int requestVideoCnt, int requestAudioCnt,
        System.Guid reqId, SearchTypes smode = SearchTypes.Nearest, DateTime? packFromTime = null, bool forceFindVideo = false,
        bool startFromMin = false, bool startFromMax = false);
}
