/*
 * Writes archive frames into an export file, choosing the writer for the requested format through
 * CreateArchiveExportFrameSaver. SaveFrame drops every frame until the first I-frame or MJPEG
 * frame arrives. After that it sends sound frames to ExportSoundFrame and video frames to
 * ExportVideoFrame, and reports progress through the onRepresentVideoFrame callback. Subclasses
 * share channelsById, exportParameters and the videoFramesSaved counter. Dispose sends a final
 * callback before resources are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Config;   
using JetBrains.Annotations;

/// <summary>
/// Base for format-specific savers; subclasses supply ExportVideoFrame and ExportSoundFrame and may
/// override ReleaseResources.
/// </summary>
internal abstract class ArchiveExportFrameSaver : IDisposable
{
    private bool _isCompleted;
    [NotNull] protected readonly Dictionary<Guid, ExportCameraInfo> channelsById;
    protected int videoFramesSaved;
    private int _progressTick;
    private bool _keyFrameReceived;
    private Action<RawFrameWrapper, Guid, int, bool> _onRepresentVideoFrame;
    [NotNull] protected readonly ArchiveExportOptions exportParameters;
    private bool _isWriteDeferred;
    [NotNull] private readonly string _firstOutputPath;

    protected abstract SaveFrameStatus ExportVideoFrame(FrameRef frame);
    protected abstract SaveFrameStatus ExportSoundFrame(FrameRef frame);

    public bool IsCompleted
    {
        get => _isCompleted;
        // The setter ORs the value in, so once IsCompleted becomes true, later assignments of
        // false have no effect.
        protected set => _isCompleted |= value;
    }
    protected ArchiveExportFrameSaver(ArchiveExportOptions archiveExportParameters, 
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
    {
        List<ExportCameraInfo> channelsInfo = archiveExportParameters.Entries;
        // ToDictionary throws if two entries share an Id, so every channel Id in Entries must be
        // unique.
        channelsById = channelsInfo.ToDictionary(exportChannelInfo => exportChannelInfo.Id);
        _onRepresentVideoFrame = onRepresentVideoFrame;
        exportParameters = archiveExportParameters;
        // First() throws on an empty FileNames list, so at least one output file name is required.
        _firstOutputPath = archiveExportParameters.FileNames.First();
    }

    public bool IsWriteDeferred
    {
        get => _isWriteDeferred;
        protected set => _isWriteDeferred = value;
    }

    public string FirstOutputPath => _firstOutputPath;

    public static ArchiveExportFrameSaver CreateArchiveExportFrameSaver(IFrameFactory frameDecodingService, IFrameDecoder syncDecoder,
        ISoundFragmentProvider soundFrameConverter, ArchiveExportOptions archiveExportParameters,
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
    {
        // MCM uses the frame factory, while MP4 and AVI use the synchronous decoder and sound
        // converter; any other format throws ArgumentOutOfRangeException.
        switch (archiveExportParameters.Format)
        {
            case ExportType.Mcm:
                return new McmFrameSaver(frameDecodingService, archiveExportParameters, onRepresentVideoFrame);
            case ExportType.Mp4:
                return new Mp4FrameSaver(syncDecoder, soundFrameConverter, archiveExportParameters, onRepresentVideoFrame);
            case ExportType.Avi:
                return new AviArchiveExporter(syncDecoder, soundFrameConverter, archiveExportParameters, onRepresentVideoFrame);
            default:
                throw new ArgumentOutOfRangeException(nameof(ExportType));
        }
    }

    public int VideoFramesSaved => videoFramesSaved;

    /// <summary>
    /// previousVideoFramesSaved is added to this saver's own count so progress reported to the
    /// callback can continue across savers.
    /// </summary>
    public SaveFrameStatus SaveFrame(FrameRef frame, DateTime fromUtcTime, int previousVideoFramesSaved = 0)
    {
        if (ShouldSkipFrame(frame))
            return SaveFrameStatus.Success;

        if (frame.FrameWrapper.IsSoundFrame())
        {
            // A sound frame whose last dependent frame is older than fromUtcTime is rejected with
            // Error instead of being written.
            return frame.FrameWithDepends.Last().TimeStamp < fromUtcTime
                ? SaveFrameStatus.Error
                : ExportSoundFrame(frame);
        }

        var numberSecondAuthor = ExportVideoFrame(frame);
        var crossTimeStamp = frame.FrameWrapper;
        // EndProcessing from the subclass is reported to the callback as the end of processing,
        // but is returned to the caller as Success.
        if (numberSecondAuthor == SaveFrameStatus.EndProcessing)
        {
            RaiseOnRepresentVideoFrame(crossTimeStamp, frame.SrcId, previousVideoFramesSaved + VideoFramesSaved, true);
            return SaveFrameStatus.Success;
        }

        // Progress is raised only for non-dependent frames, and only when ResetTickIfExpired
        // reports that the 1000 interval on _progressTick has passed, which limits how often the
        // callback fires.
        if (!crossTimeStamp.IsDependentFrame() && DateTimeExtensions2.ResetTickIfExpired(ref _progressTick, 1000d))
        {
            RaiseOnRepresentVideoFrame(crossTimeStamp, frame.SrcId, previousVideoFramesSaved + VideoFramesSaved, false);
        }

        return numberSecondAuthor;
    }

    /// <summary>
    /// Once a key frame is seen the flag stays set, so later dependent frames and sound frames pass
    /// through.
    /// </summary>
    private bool ShouldSkipFrame(FrameRef frame)
    {
        if (_keyFrameReceived) return false;
        // Any frame that is neither an I-frame nor MJPEG, including sound, is skipped while no key
        // frame has arrived yet.
        if (!frame.FrameWrapper.IsIFrame() && !frame.FrameWrapper.IsMjpeg()) return true;
        _keyFrameReceived = true;
        return false;
    }

    protected virtual void ReleaseResources(bool disposing)
    {
        if (disposing)
        {
            _onRepresentVideoFrame = null;
        }
    }

    public void Dispose()
    {
        // The end notification with a null frame and Guid.Empty must run before ReleaseResources
        // clears the callback; otherwise it would never be delivered.
        _onRepresentVideoFrame?.Invoke(null, Guid.Empty, 0, true);
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    protected void RaiseOnRepresentVideoFrame(RawFrameWrapper frame, Guid channelId, int videoFramesSaved, bool endProcessing)
    {
        _onRepresentVideoFrame?.Invoke(frame, channelId, videoFramesSaved, endProcessing);
    }
}

internal class McmFrameSaver : ArchiveExportFrameSaver
{
    [NotNull] private readonly IArchiveExporter _saver;
    public McmFrameSaver(IFrameFactory frameDecodingService, ArchiveExportOptions archiveExportParameters,
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
        : base(archiveExportParameters, onRepresentVideoFrame)
    {
        _saver = new McmArchiveExporter(frameDecodingService, exportParameters, true);
        IsWriteDeferred = _saver.IsFileLocked;
    }

    protected override SaveFrameStatus ExportVideoFrame(FrameRef frame)
    {
        var rotationMode = RotationModes.None;
        byte[] channelMask = null;
        // The loop does not stop at the first match, so if several entries share the Id, the last
        // one's rotation and fisheye settings win.
        foreach (var exportChannelInfo in exportParameters.Entries)
        {
            if (exportChannelInfo.Id != frame.SrcId) continue;
            rotationMode = exportChannelInfo.RotationMode;
            channelMask = exportChannelInfo.FishEyeServerSettings;
        }

        // channelsById is indexed directly, so a frame whose SrcId is not among the export entries
        // throws KeyNotFoundException.
        var result = _saver.WriteFrame(true, frame.FrameWithDepends, rotationMode, frame.SrcId, channelsById[frame.SrcId].Name, true, channelMask);
        // Only frames the writer reports as Success are counted toward VideoFramesSaved.
        if (result == SaveFrameStatus.Success) 
            videoFramesSaved = VideoFramesSaved + 1;
        return result;
    }

    protected override SaveFrameStatus ExportSoundFrame(FrameRef frame)
    {
        return _saver.WriteFrame(false, frame.FrameWithDepends, RotationModes.None, frame.SrcId, channelsById[frame.SrcId].Name, true, null);
    }

    protected override void ReleaseResources(bool disposing)
    {
        base.ReleaseResources(disposing);
        if (disposing)
        {
            CloseSaver();
        }
    }

    private void CloseSaver()
    {
        GC.Collect();
        _saver.Close();
    }
}
