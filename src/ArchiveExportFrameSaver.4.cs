/*
 * Picks an exporter by a format flag and sends every archive frame down one save path.
 * CreateArchiveExportFrameSaver returns a ZFrameSaver when UseZFormat is set, and an
 * AviExportFrameSaver otherwise. SaveFrame first calls the BeforeSaveFrame hook. It then sends
 * sound frames to ExportSoundFrame and all other frames to ExportVideoFrame, and after a video
 * frame that is not a P-frame it may report progress through the callback. Subclasses raise
 * videoFrameCount, which VideoFramesSaved exposes, and Dispose clears the callback through
 * ReleaseResources, which subclasses extend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.RealTimeFrameProviding;
using ArchiveExport = Gardalor.Archiving.ArchiveExport;

//base and abstract
internal abstract class ArchiveExportFrameSaver : IDisposable
{
    /// <summary>
    /// Maps a channel id to its display name; subclasses look it up by a frame's source id.
    /// </summary>
    protected readonly Dictionary<Guid, string> channelNames;
    protected int videoFrameCount;

    /// <summary>
    /// Passed by ref to AppHelpers.RefreshTickTimer with 1000 in SaveFrame to space out progress
    /// callbacks.
    /// </summary>
    private int _lastNotifyTick;
    private Action<RawFrameWrapper, Guid, int> _onRepresentVideoFrame;
    protected readonly ArchiveExportParameters _exportParameters;

    protected ArchiveExportFrameSaver(Dictionary<Guid, string> channelToName,
        ArchiveExportParameters archiveExportParameters,
        Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame)
    {
        channelNames = channelToName;
        _onRepresentVideoFrame = onRepresentVideoFrame;
        _exportParameters = archiveExportParameters;
    }

    public static ArchiveExportFrameSaver CreateArchiveExportFrameSaver(Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame)
    {
        if (archiveExportParameters.UseZFormat)
            return new ZFrameSaver(channelToName, archiveExportParameters, onRepresentVideoFrame);
        return new AviExportFrameSaver(channelToName, archiveExportParameters, onRepresentVideoFrame);
    }

    protected abstract ArchiveExport.SaveFrameStatus ExportVideoFrame(FrameRef frame);

    protected abstract ArchiveExport.SaveFrameStatus ExportSoundFrame(FrameRef frame);

    public int VideoFramesSaved
    {
        get
        {
            return videoFrameCount;
        }
    }

    protected virtual void BeforeSaveFrame()
    {
    }

    public ArchiveExport.SaveFrameStatus SaveFrame(FrameRef frame,
        int previousVideoFramesSaved = 0)
    {
        BeforeSaveFrame();

        if (frame.FrameWrapper.IsSoundFrame())
        {
            // A sound frame is returned as Error when the last frame in its dependency chain is
            // stamped before the export start time.
            RawFrameWrapper lastInFwd = frame.FrameWithDepends.Last();
            if (lastInFwd.TimeStamp < _exportParameters.StartTime)
                return ArchiveExport.SaveFrameStatus.Error;

            return ExportSoundFrame(frame);
        }

        ArchiveExport.SaveFrameStatus result = ExportVideoFrame(frame);
        RawFrameWrapper fw = frame.FrameWrapper;
        if (!fw.IsPFrame() && AppHelpers.RefreshTickTimer(ref _lastNotifyTick, 1000))
        {
            // The reported count adds the caller's previousVideoFramesSaved, e.g. 120 earlier plus
            // 30 here reports 150.
            RaiseOnRepresentVideoFrame(fw, frame.SrcId, previousVideoFramesSaved + VideoFramesSaved);
        }
        return result;
    }

    protected virtual void ReleaseResources(bool disposing)
    {
        if (disposing)
            _onRepresentVideoFrame = null;
    }

    public void Dispose()
    {
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    protected void RaiseOnRepresentVideoFrame(RawFrameWrapper frame, Guid channelId, int videoFramesSaved)
    {
        _onRepresentVideoFrame?.Invoke(frame, channelId, videoFramesSaved);
    }
}
