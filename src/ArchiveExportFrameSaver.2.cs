/*
 * Exports archive frames through a saver chosen by export type: image sequence, MP4, or any other
 * type as a stream. SaveFrame is the shared entry point: it drops frames until the first I-frame
 * or MJPEG frame, sends sound frames to ExportSoundFrame and video frames to ExportVideoFrame.
 * Progress goes through the callback, throttled by TimeoutChecker on non-P video frames. The
 * callback also fires with the end flag when a subclass returns EndProcessing, and once more from
 * Dispose. Subclasses raise framesWritten, which FramesSaved exposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;

internal abstract class ArchiveExportFrameSaver : IDisposable
{
    /// <summary>
    /// Subclasses read this with the indexer, so a frame whose source id is missing throws
    /// KeyNotFoundException.
    /// </summary>
    protected readonly Dictionary<Guid, string> _channelToName;
    protected int framesWritten;
    private int _lastProgressTime;
    /// <summary>
    /// Set once the first I-frame or MJPEG frame arrives and never reset, so only the start of this
    /// saver's input is filtered.
    /// </summary>
    private bool _keyFrameReceived;
    /// <summary>
    /// Arguments are the frame, channel id, cumulative saved count and end flag; Dispose(true)
    /// clears it.
    /// </summary>
    private Action<RawFrameWrapper, Guid, int, bool> _onRepresentVideoFrame;
    protected readonly ArchiveExportParameters exportParameters;

    protected abstract SaveFrameStatus ExportVideoFrame(FrameRef frame);

    protected abstract SaveFrameStatus ExportSoundFrame(FrameRef frame);

    protected ArchiveExportFrameSaver(Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
    {
        _channelToName = channelToName;
        _onRepresentVideoFrame = onRepresentVideoFrame;
        exportParameters = archiveExportParameters;
    }

    /// <summary>
    /// The image path needs only frameDecodingService; syncDecoder and soundFrameConverter go only
    /// to the MP4 and stream savers.
    /// </summary>
    public static ArchiveExportFrameSaver CreateArchiveExportFrameSaver(IFrameFactory frameDecodingService, IFrameDecoder syncDecoder, ISoundFragmentSource soundFrameConverter, Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
    {
        if (archiveExportParameters.exportType == ExportType.Images)
        {
            return new ImageSequenceFrameSaver(frameDecodingService, channelToName, archiveExportParameters, onRepresentVideoFrame);
        }
        if (archiveExportParameters.exportType == ExportType.Mp4)
        {
            return new Mp4FrameSaver(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame);
        }
        return new StreamFrameSaver(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame);
    }

    public int FramesSaved
    {
        get
        {
            return framesWritten;
        }
    }

    /// <summary>
    /// The reported count is previousVideoFramesSaved + FramesSaved, so a caller can carry counts
    /// across savers, e.g. 120 earlier plus 30 here reports 150.
    /// </summary>
    public SaveFrameStatus SaveFrame(FrameRef frame, int previousVideoFramesSaved = 0)
    {
        // Skipped frames report Success so the caller keeps feeding frames.
        if (ShouldSkipFrame(frame))
        {
            return SaveFrameStatus.Success;
        }
        if (frame.FrameWrapper.IsSoundFrame())
        {
            // Uses the timestamp of the last frame in FrameWithDepends; a sound frame ending
            // before fromDate is rejected with Error, and an empty sequence makes Last() throw.
            if (frame.FrameWithDepends.Last().TimeStamp < exportParameters.fromDate)
            {
                return SaveFrameStatus.Error;
            }
            return ExportSoundFrame(frame);
        }
        SaveFrameStatus status = ExportVideoFrame(frame);
        RawFrameWrapper frameWrapper = frame.FrameWrapper;
        // EndProcessing is turned into Success once the end-flagged callback has run.
        if (status == SaveFrameStatus.EndProcessing)
        {
            RaiseOnRepresentVideoFrame(frameWrapper, frame.SrcId, previousVideoFramesSaved + FramesSaved, true);
            return SaveFrameStatus.Success;
        }
        // P-frames never trigger a progress callback.
        if (!frameWrapper.IsPFrame() && TimeoutChecker.IsElapsed(ref _lastProgressTime, 1000d))
        {
            RaiseOnRepresentVideoFrame(frameWrapper, frame.SrcId, previousVideoFramesSaved + FramesSaved, false);
        }
        return status;
    }

    private bool ShouldSkipFrame(FrameRef frame)
    {
        if (_keyFrameReceived)
        {
            return false;
        }
        // This runs before the sound check in SaveFrame, so sound frames that precede the first
        // key frame are dropped too.
        if (!frame.FrameWrapper.IsIFrame() && !frame.FrameWrapper.IsMjpeg())
        {
            return true;
        }
        _keyFrameReceived = true;
        return false;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _onRepresentVideoFrame = null;
        }
    }

    public void Dispose()
    {
        // The final end notification must come before Dispose(true), which nulls the handler; in
        // the other order no notification would be sent.
        _onRepresentVideoFrame?.Invoke(null, Guid.Empty, 0, true);
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected void RaiseOnRepresentVideoFrame(RawFrameWrapper frame, Guid channelId, int videoFramesSaved, bool endProcessing)
    {
        // Copying to a local makes the null check and the call use the same delegate.
        Action<RawFrameWrapper, Guid, int, bool> handler = _onRepresentVideoFrame;
        if (handler != null)
        {
            handler(frame, channelId, videoFramesSaved, endProcessing);
        }
    }
}
