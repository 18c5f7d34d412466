/*
 * Turns archive-provider callbacks into three IFrameSource events: a frame, no frame, or end of
 * record. The constructor builds a provider for the channel in frame search mode and routes its
 * callbacks to OnFrameReceived. SeekTo starts playback at the frame nearest a time, and Flush
 * stops it.
 */
using System;

public partial class DvrFrameSource : IFrameSource
{
    private const int DefaultCapacity = 20;

    public event Action NoFrameReceived;

    public event Action EndOfRecordReached;

    public event Action<Gardalor.RealTimeFrameProviding.RawFrameWrapper> NewFrame;

    /// <summary>
    /// 0.05 s is a 50 ms step; the search timeout of 600000 ms is 10 minutes.
    /// </summary>
    public double PlaybackStepSeconds => 0.05;
    public double SearchTimeoutMs => 600000;

    public DvrFrameSource(Guid channelId)
    {
        _archiveProvider = new DvrArchiveProvider(channelId, Gardalor.RealTimeFrameProviding.DvrSearchMode.Frames);
        _archiveProvider.SetFrameHandler(OnFrameReceived);
    }

    public void SeekTo(DateTime time)
    {
        _archiveProvider.Play(
            true,
            AppHelpers.ScaleFactor,
            false,
            false,
            WebUtilities.MinBufferSize,
            time,
            false,
            false,
            false,
            Gardalor.NewArchive.SearchTypes.Nearest);
    }

    public void Flush()
    {
        _archiveProvider.Stop();
    }

    /// <summary>
    /// A null wrapper and a null frame both count as no frame, unless IsEndOfArchive is exactly
    /// true, which raises EndOfRecordReached instead.
    /// </summary>
    private void OnFrameReceived(Guid channelId, ReferencedFrame referencedFrame)
    {
        if (referencedFrame == null)
        {
            RaiseNoFrameReceived();
        }
        else if (referencedFrame.frame == null)
        {
            if (referencedFrame.IsEndOfArchive == true)
            {
                RaiseEndOfRecordReached();
            }
            else
            {
                RaiseNoFrameReceived();
            }
        }
        else
        {
            RiseNewFrameReady(referencedFrame.frame.FrameWrapper);
        }
    }

    private void RaiseEndOfRecordReached()
    {
        // The null-conditional call makes raising with no subscribers do nothing.
        EndOfRecordReached?.Invoke();
    }

    private void RaiseNoFrameReceived()
    {
        NoFrameReceived?.Invoke();
    }

    private void RiseNewFrameReady(Gardalor.RealTimeFrameProviding.RawFrameWrapper rawFrame) => NewFrame?.Invoke(rawFrame);
}
