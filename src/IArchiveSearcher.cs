/*
 * Disposable searcher over archive playback. It keeps a last frame that can be read, set or
 * updated through NotifyFrame, looks up a frame at a time or the fragments between two times, and
 * can stop playback.
 */
using System;
using Gardalor.NewArchive;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IArchiveSearcher : IDisposable
{
    void StopPlayback();

    FrameRequestDataWithLink GetLastFrame();

    void SetLastFrame(FrameRequestDataWithLink frame);

    void NotifyFrame(FrameRequestDataWithLink frame);

    void FindFrameAt(DateTime time);

    void FindFragmentsBetween(DateTime start, DateTime end);

    /// <summary>
    /// Optional arguments default to a Nearest search, no start time, decoding on, not an export
    /// and not silent, so a plain call decodes normally.
    /// </summary>
    FrameRequestDataWithLink PlayAndGetFrame(
        bool isForward,
        double speed,
        bool isVideo,
        bool keyFramesOnly,
        int width,
        int height,
        Guid channelId, 
        SearchTypes searchType = SearchTypes.Nearest,
        DateTime? startTime = null, 
        bool skipDecoding = false, 
        bool isExport = false,
        bool isSilent = false);
}
#pragma warning restore 1591
