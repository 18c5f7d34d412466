/*
 * Builds the archive-export frame savers and runs each frame through a common save path. The
 * static factory picks a saver subclass from the requested export type. SaveFrame drops every
 * frame until the first I-frame or MJPEG frame, then sends sound and video frames to the subclass
 * and sends progress to the owner's callback. McmFrameSaver writes frames through a single
 * McmFileWriter opened on the first output path and closes it on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal abstract class ArchiveFrameSaverBase : IDisposable
{
    /// <summary>
    /// Sticky flag: once IsClosed is set true it cannot be reset to false.
    /// </summary>
    private bool _IsClosed;
    protected readonly Dictionary<Guid, string> ChannelNames;
    protected int SavedVideoFrames;
    private int _LastTimeCallback;
    private bool _First = true;
    private Action<RawFrameWrapper, Guid, int, bool> _OnRepresentVideoFrame;
    protected readonly ArchiveExportRequest ExportParameters;
    private readonly string _FirstChannelId;

    protected abstract SaveFrameStatus ExportVideoFrame(FrameRef frame);

    protected abstract SaveFrameStatus ExportSoundFrame(FrameRef frame);

    public bool IsClosed
    {
        get => _IsClosed;
        // The OR keeps an earlier true, so assigning false after a true has no effect.
        protected set => _IsClosed |= value;
    }

    protected ArchiveFrameSaverBase(Dictionary<Guid, string> channelToName, ArchiveExportRequest archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
    {
        ChannelNames = channelToName;
        _OnRepresentVideoFrame = onRepresentVideoFrame;
        ExportParameters = archiveExportParameters;

        // Enumerable.First throws if outputPaths is empty, so construction requires at least one
        // output path.
        _FirstChannelId = archiveExportParameters.outputPaths.First();
    }

    public bool IsOutputPending { get; protected set;}

    public string FirstChannelId => _FirstChannelId;

    public static ArchiveFrameSaverBase CreateArchiveExportFrameSaver(IFrameFactory frameDecodingService, IMediaDecoder syncDecoder, ISoundFragmentProvider soundFrameConverter,
                Dictionary<Guid, string> channelToName, ArchiveExportRequest archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
    {
        // Any export type other than Mcm, Mp4 or Avi throws ArgumentOutOfRangeException.
        switch (archiveExportParameters.exportType)
        {
            case ExportType.Mcm:
                return new McmFrameSaver(frameDecodingService, channelToName, archiveExportParameters, onRepresentVideoFrame);
            case ExportType.Mp4:
                return new Mp4FrameSaver(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame);
            case ExportType.Avi:
                return new AviArchiveExporter(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame);
            default:
                throw new ArgumentOutOfRangeException(nameof(ExportType));
        }
    }

    public int VideoFramesSaved => SavedVideoFrames;

    public SaveFrameStatus SaveFrame(FrameRef frame, int previousVideoFramesSaved = 0)
    {
        if (ShouldSkipFrame(frame))
        {
            return SaveFrameStatus.Success;
        }

        if (frame.FrameWrapper.IsSoundFrame())
        {
            // A sound frame whose last dependency lies before the export start is refused with
            // Error instead of being written.
            if (frame.FrameWithDepends.Last().TimeStamp < ExportParameters.fromDate)
            {
                return SaveFrameStatus.Error;
            }

            return ExportSoundFrame(frame);
        }

        var result = ExportVideoFrame(frame);

        var frameWrapper = frame.FrameWrapper;

        // EndProcessing is reported to the owner as a final callback but returned to the caller as
        // Success. The count is cumulative, so 500 frames from an earlier pass plus 20 here
        // reports 520.
        if (result == SaveFrameStatus.EndProcessing)
        {
            RaiseOnRepresentVideoFrame(frameWrapper, frame.SrcId, previousVideoFramesSaved + VideoFramesSaved, true);

            return SaveFrameStatus.Success;
        }

        // Progress goes out only for frames that are not dependent frames, and only when
        // FrameRateLimits.IsTimeElapsed reports that 1000 ms have passed since the time kept in
        // _LastTimeCallback.
        if (!frameWrapper.IsDependentFrame() && FrameRateLimits.IsTimeElapsed(ref _LastTimeCallback, 1000d))
        {
            RaiseOnRepresentVideoFrame(frameWrapper, frame.SrcId, previousVideoFramesSaved + VideoFramesSaved, false);
        }
        
        return result;
    }

    private bool ShouldSkipFrame(FrameRef frame)
    {
        // Skip all frames until first I or J
        if (_First)
        {
            // Sound frames are skipped here too, because the flag only clears on a key frame or an
            // MJPEG frame.
            if (!frame.FrameWrapper.IsIFrame() && !frame.FrameWrapper.IsMjpeg()) return true;

            _First = false;
        }

        return false;
    }

    protected virtual void ReleaseResources(bool disposing)
    {
        if (disposing)
        {
            _OnRepresentVideoFrame = null;
        }
    }

    public void Dispose()
    {
        // The final notification must come before ReleaseResources, which nulls the callback. In
        // the other order, the owner would never get the end signal.
        _OnRepresentVideoFrame?.Invoke(null, Guid.Empty, 0, true);
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    protected void RaiseOnRepresentVideoFrame(RawFrameWrapper frame, Guid channelId, int videoFramesSaved, bool endProcessing)
    {
        // The delegate is copied to a local first, so a concurrent null assignment between the
        // check and the call cannot throw.
        var localEvent = _OnRepresentVideoFrame;
        localEvent?.Invoke(frame, channelId, videoFramesSaved, endProcessing);
    }
}

internal class McmFrameSaver : ArchiveFrameSaverBase
{
    private readonly IArchiveFrameWriter2 _fileWriter;

    public McmFrameSaver(IFrameFactory frameDecodingService, Dictionary<Guid, string> channelToName, ArchiveExportRequest archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
        : base(channelToName, archiveExportParameters, onRepresentVideoFrame)
    {
        _fileWriter = new McmFileWriter(frameDecodingService, ExportParameters.outputPaths.First(), archiveExportParameters.mediaProcessingSettings, archiveExportParameters.filter, true);
        IsOutputPending = _fileWriter.IsOutputPending;
    }

    protected override SaveFrameStatus ExportVideoFrame(FrameRef frame)
    {
        var rotatorType = RotationModes.None;
        byte[] maskedArea = null;
        // If several source items share the id, the last one wins. With no match, there is no
        // rotation and no mask.
        foreach (var channelInfo in ExportParameters.sourceItems)
            if (channelInfo.Id == frame.SrcId)
            {
                rotatorType = channelInfo.RotationMode;
                maskedArea = channelInfo.FishEyeServerSettings;
            }
        // The ChannelNames indexer throws KeyNotFoundException for a source id that has no name
        // entry.
        var result = _fileWriter.WriteFrame(true, frame.FrameWithDepends,
            rotatorType, frame.SrcId, ChannelNames[frame.SrcId], true, maskedArea);
        if (result == SaveFrameStatus.Success)
        {
            // The count rises only on Success, so frames that fail or end processing are not
            // counted.
            SavedVideoFrames = VideoFramesSaved + 1;
        }

        return result;
    }

    protected override SaveFrameStatus ExportSoundFrame(FrameRef frame)
    {
        // Sound frames have no rotation or mask and do not add to the video count.
        return _fileWriter.WriteFrame(false, frame.FrameWithDepends, RotationModes.None, frame.SrcId, ChannelNames[frame.SrcId], true, null);
    }

    protected override void ReleaseResources(bool disposing)
    {
        // Base cleanup runs first and drops the callback, then the writer is closed.
        base.ReleaseResources(disposing);
        if (disposing)
        {
            FreeResources();
        }
    }

    private void FreeResources()
    {
        GC.Collect();
        _fileWriter.Close();
    }
}
