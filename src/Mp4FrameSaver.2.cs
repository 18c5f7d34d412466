/*
 * Writes MP4 exports while first measuring the source frame rate. Until FpsMonitor reports a valid
 * rate, frame copies collect in _frameBuffer. After that, the buffer is replayed and live frames
 * go straight through ExportVideoFrameRoutine. If a measurement completes without a valid rate,
 * the current file builder is finalized on a chained background task and a new builder replaces
 * it. Each finalized builder becomes a .ts segment whose path is added to _segmentsList, which is
 * shared with those tasks under a lock. FinalizeOutput waits for pending closes, finalizes the
 * last builder, and joins all segments into the export path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;

internal class Mp4FrameSaver : ArchiveExportBase
{
    /// <summary>
    /// Number of extra copies to add at the next I-frame or MJPEG frame. It is reset to zero after
    /// they are written.
    /// </summary>
    private int _repeatCount;
    /// <summary>
    /// Owned copy of the last video frame written, which FlushPendingFrame re-adds. It is disposed
    /// whenever it is replaced.
    /// </summary>
    private FrameRef _currentVideoFrame;
    /// <summary>
    /// Marks whether _mediaFPS has already been taken from the monitor for the current file.
    /// Closing a file clears it.
    /// </summary>
    private bool _firstTimeCallback;
    private readonly List<string> _segmentsList;
    private readonly FpsMonitor _fpsMonitor;
    private readonly IMcLogger _logger;
    private readonly FrameTransformExporter _fishEyeExport;
    private readonly List<FrameRef> _frameBuffer = new List<FrameRef>();
    /// <summary>
    /// Raw bytes of frames that could not be decoded before the first decodable frame. They are
    /// written right after the stream header.
    /// </summary>
    private readonly List<byte[]> _undecodedFrames = new List<byte[]> ();
    /// <summary>
    /// Starts as a completed task, so the first background close chained onto it runs at once.
    /// </summary>
    private Task _closeTask = Task.FromResult(0);

    public Mp4FrameSaver(IMediaDecoder syncDecoder, ISoundFragmentProvider soundFrameConverter, Dictionary<Guid, string> channelToName, ArchiveExportRequest archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
        : base(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame, ExportType.Mp4)
    {
        _segmentsList = new List<string>();
        _fpsMonitor = new FpsMonitor();
        _logger = ErrorLogger.GetLogger("ArchiveExportMp4");

        _fishEyeExport = new FrameTransformExporter(archiveExportParameters.sourceItems, _FileBuilder);
    }

    protected override void ReleaseResources(bool disposing)
    {
        base.ReleaseResources(disposing);

        _undecodedFrames.Clear();
        
        // The empty using block disposes each buffered copy.
        foreach (var frame in _frameBuffer)
            using (frame)
            {
            }
        _frameBuffer.Clear();

        _currentVideoFrame?.Dispose();
        _fishEyeExport.Dispose();
    }

    protected override void FinalizeOutput(string exportPath)
    {
        // Buffered frames go to the current builder before the wait. Waiting lets the earlier
        // background segments reach the list before the last builder adds its own, which keeps the
        // segment order.
        BufferizeRecordedFramesInternal();
        _closeTask.Wait();
        FinalizeFileBuilder(_FileBuilder);

        var segmentsList = new List<string>();

        // The list is copied and emptied under the lock that FinalizeFileBuilder also takes.
        lock (_segmentsList)
        {
            segmentsList.AddRange(_segmentsList);
            _segmentsList.Clear();
        }

        ConcatenateSegments(segmentsList, exportPath);
    }

    protected override void IncrementRepeatCount()
    {
        _repeatCount++;
    }

    protected override void FlushPendingFrame()
    {
        if (_currentVideoFrame != null)
        {
            _FileBuilder.AddRawVideoFrame(_currentVideoFrame);
        }
    }

    protected override SaveFrameStatus ExportVideoFrameInternal(FrameRef frame)
    {
        // Every video frame's timestamp feeds the monitor, even while frames are only being
        // buffered.
        _fpsMonitor.RegisterFrameTime(frame.FrameWrapper.TimeStamp);

        if (!_fpsMonitor.IsFpsValid)
        {
            if (_fpsMonitor.IsMeasurementComplete)
            {
                // A finished measurement without a valid rate ends the current file, unless the
                // export is uncompressed and the monitor reports a stall. Clearing
                // _firstTimeCallback makes the next file take a fresh rate.
                if (ExportParameters.isCompressed || !_fpsMonitor.IsStalled)
                {
                    _firstTimeCallback = false;
                    CloseMp4InResultBuilder();
                }
            }

            //Frame buffer
            _frameBuffer.Add(frame.GetCopy());

            return SaveFrameStatus.Success;
        }

        if (!_firstTimeCallback)
        {
            _mediaFPS = _fpsMonitor.Fps;
            _firstTimeCallback = true;
        }

        // When timestamps are not kept and the segment limit is reached, the segment paths
        // collected so far are dropped and will not be concatenated.
        var fileDivisionRefused = !ExportParameters.keepTimestamps && IsSegmentLimitReached();

        if (fileDivisionRefused)
        {
            lock (_segmentsList)
            {
                _segmentsList.Clear();
            }
        }

        //FrameBuffer Clear
        BufferizeRecordedFramesInternal();

        return ExportVideoFrameRoutine(frame);
    }

    protected override SaveFrameStatus ExportSoundFrameInternal(FrameRef frame)
    {
        // Sound frames wait in the same buffer so they replay in their original order among the
        // video frames.
        if (!_fpsMonitor.IsFpsValid)
        {
            _frameBuffer.Add(frame.GetCopy());
            return SaveFrameStatus.Success;
        }

        BufferizeRecordedFramesInternal();

        return ProcessSoundFrameInternal(frame);
    }

    private void BufferizeRecordedFramesInternal()
    {
        if (!_frameBuffer.Any())
        {
            return;
        }

        // This is reached from FinalizeOutput before a rate exists, so the monitor is made to
        // produce one from what it has so far.
        if (!_fpsMonitor.IsFpsValid)
        {
            _fpsMonitor.UpdateFps();
            _mediaFPS = _fpsMonitor.Fps;
        }

        // The per-frame results of the replay are ignored.
        foreach (var frame in _frameBuffer.ToList())
        {
            if (frame.FrameWrapper.IsSoundFrame())
            {
                ProcessSoundFrameInternal(frame);
            }
            else
            {
                ExportVideoFrameRoutine(frame);
            }
        }

        // Clear out buffered frames
        foreach (var frame in _frameBuffer)
            if (frame != _currentVideoFrame)
                frame.Dispose();
        _frameBuffer.Clear();
    }

    private SaveFrameStatus ExportVideoFrameRoutine(FrameRef frame)
    {
        // Fisheye sources are decoded and passed to the transformer, which writes output through
        // SaveFishEyeFrame. That path returns early and skips the header and repeat handling
        // below.
        if (_fishEyeExport.IsTransformerEnabled(frame.SrcId))
        {
            using (var rawImage = DecodeVideoFrame(frame))
            {
                return _fishEyeExport.ExportFishEye(rawImage, _firstFrame, _mediaFPS, SaveFishEyeFrame);
            }
        }

        if (_firstFrame)
        {
            using (var decodedFrame = DecodeVideoFrame(frame))
            {
                // Until a frame decodes, each frame's raw bytes are kept and Error is returned.
                // The first frame that decodes sets the stream size, and the kept bytes follow the
                // header.
                if (decodedFrame == null)
                {
                    _undecodedFrames.Add(ReferencedBytesExtensions.ToByteArray(frame.FrameWrapper.UndecodedRefData));
                    return SaveFrameStatus.Error;
                }

                _firstFrame = false;

                _FileBuilder.HasAudio = _HasAudio;
                _FileBuilder.WriteVideoFrame(decodedFrame.Width, decodedFrame.Height, _mediaFPS, GetFrameFormat(frame.FrameWrapper.EncodingFormat), CompressionQuality.UltraFast, frame.FrameWrapper.TimeStamp.ToLocalTime());

                foreach (var buf in _undecodedFrames)
                    _FileBuilder.WriteVideoBytes(buf, 0, buf.Length);

                _undecodedFrames.Clear();
            }
        }

        _currentVideoFrame?.Dispose();
        _currentVideoFrame = frame.GetCopy();
        ProcessVideoFrameInternal(frame);

        // Pending repeats are written only at a key frame or an MJPEG frame. For example, with
        // _repeatCount at 3, this frame is added three extra times after its normal processing.
        if (frame.FrameWrapper.IsMjpeg() || frame.FrameWrapper.IsIFrame())
        {
            for (var i = 0; i < _repeatCount; i++)
                _FileBuilder.AddRawVideoFrame(frame);
            _repeatCount = 0;
        }


        return SaveFrameStatus.Success;
    }

    private SaveFrameStatus SaveFishEyeFrame(FrameRef frame)
    {
        _currentVideoFrame?.Dispose();
        _currentVideoFrame = frame.GetCopy();
        return ProcessVideoFrameInternal(frame);
    }

    private void ConcatenateSegments(List<string> segmentsList, string exportPath)
    {
        // With no segments, nothing is written and IsOutputPending is left unchanged.
        if (segmentsList.Count == 0)
        {
            return;
        }

        try
        {
            var concatenationService = new VideoConcatenator();
            var tempFilePath = concatenationService.ConcatenateVideos(segmentsList, _WorkingDirectory);

            // If the destination cannot be prepared, the concatenated file stays where it is and
            // the output is flagged as pending.
            if (!TransactionalFile.PrepareDestination(exportPath))
            {
                IsOutputPending = true;
                return;
            }

            try
            {
                File.Move(tempFilePath, exportPath);

                IsOutputPending = false;
            }
            catch (Exception ex)
            {
                // If the move fails, the temporary file stays in place, the output stays pending
                // and the error is logged.
                IsOutputPending = true;
                _logger.LogException(ex,
                    $"Error occurred. Video segments concatenation. " + $"Move file. Source file: ({tempFilePath}) Destination file:({exportPath})");
            }
        }
        catch (Exception ex)
        {
            IsOutputPending = true;
            _logger.LogException(ex, $"Error occurred. Video segments concatenation. " + $"Destination file: ({exportPath}).");
        }
    }

    private void FinalizeFileBuilder(AbstractFileBuilder fileBuilder)
    {
        if (fileBuilder == null)
        {
            return;
        }

        // Because IsClosed is sticky, a single builder with frame drop enabled marks the whole
        // export as closed.
        IsClosed = fileBuilder.IsFrameDropEnabled;

        lock (_segmentsList)
        {
            // The builder's output is converted to a transport stream, and the segment list
            // records the ".ts" path next to it.
            var tempFileName = fileBuilder.FinalizeOutput();
            var concatenationService = new VideoConcatenator();

            concatenationService.ConvertToTransportStream(tempFileName, fileBuilder.VideoFormat);
            _segmentsList.Add($"{tempFileName}.ts");
        }
    }

    private void CloseMp4InResultBuilder()
    {
        // The old builder is captured before RecreateFileBuilder replaces _FileBuilder, and is
        // passed as task state so the continuation finalizes the right one.
        var fileBuilder = _FileBuilder;

        // Each close is chained onto the previous one, so segments finish one at a time and in
        // order.
        _closeTask = _closeTask.ContinueWith((t, s) => BackgroundCloseFile(s), fileBuilder);

        // Resetting _firstFrame makes the next decoded frame write a new header into the new
        // builder.
        _firstFrame = true;
        _IsNewFile = true;
        RecreateFileBuilder();
    }

    private void BackgroundCloseFile(object state)
    {
        try
        {
            if (state == null)
            {
                return;
            }

            FinalizeFileBuilder((AbstractFileBuilder) state);
        }
        catch (ThreadAbortException)
        {
            // ignored.
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, $"Error occurred. Background close mp4 file.");
        }
    }

    private static FrameFormat GetFrameFormat(FrameEncodingFormats format)
    {
        // Checks run in this order, and any format that matches none of them falls back to Bmp.
        if (FrameFlags.IsH264Family(format))
        {
            return FrameFormat.H264;
        }

        if (format == FrameEncodingFormats.BMP)
        {
            return FrameFormat.Bmp;
        }

        if (format == FrameEncodingFormats.MJPEG)
        {
            return FrameFormat.Mjpeg;
        }

        if (FrameFlags.IsMpeg4(format))
        {
            return FrameFormat.Mpeg4;
        }

        if (FrameFlags.IsH265(format))
        {
            return FrameFormat.H265;
        }

        if (FrameFlags.IsMxPeg(format))
        {
            return FrameFormat.MxPeg;
        }

        return FrameFormat.Bmp;
    }
}
