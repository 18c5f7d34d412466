/*
 * Exports frames to MP4 through a writer from SynchronizedFrameExporter, holding frames back until
 * FrameRateMonitor has settled on a frame rate. Until then, video and sound frames are copied into
 * _frameBuffer. When the rate changes, the current writer is closed on a chained background task
 * and a fresh one is started. Each closed writer's part file is converted to a transport stream
 * and recorded in _tempFiles. StartNewPart waits for pending closes, concatenates the recorded
 * segments into the destination file, and for H265 with a trailer re-encodes it with the hvc1 tag.
 * The writer is configured lazily from the first decodable video frame.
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
using JetBrains.Annotations;

internal class Mp4FrameSaver : SynchronizedFrameExporter
{
    #region Fields

    /// <summary>
    /// Transport stream segment paths, locked because background close tasks and the export thread
    /// both modify the list.
    /// </summary>
    [NotNull] private readonly List<string> _tempFiles = new List<string>();
    [NotNull] private readonly FrameRateMonitor _frameRateMonitor;
    [NotNull] private readonly IMcLogger _logger;

    [NotNull] private readonly ArchiveExportOptions _restartInfo;
    [NotNull] private readonly FishEyeExporter _fishEyeProcessing;
    [NotNull] private readonly LocalTimeConverter _outInfoDateFormatter;

    [NotNull] private readonly List<FrameRef> _frameBuffer = new List<FrameRef>();
    [NotNull] private readonly List<byte[]> _framesToExport = new List<byte[]>();

    /// <summary>
    /// Pending duplicate-frame requests, written out at the next key frame.
    /// </summary>
    private int _clarifyFramesCount;
    [CanBeNull]
    private FrameRef _currentVideoFrame;
    private bool _clipTimeRestrictionsLogged;
    [CanBeNull]
    private Task _backgroundClose;

    #endregion

    public Mp4FrameSaver(IFrameDecoder syncDecoder,
        ISoundFragmentProvider soundFrameConverter, ArchiveExportOptions archiveExportParameters,
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
        : base(syncDecoder, soundFrameConverter, archiveExportParameters, onRepresentVideoFrame,
            ExportType.Mp4)
    {
        _restartInfo = archiveExportParameters;
        _frameRateMonitor = new FrameRateMonitor();
        _logger = LogHost.GetLogger2("ArchiveExportMp4");
        _fishEyeProcessing = new FishEyeExporter(archiveExportParameters.Entries, Writer);
        _outInfoDateFormatter = new LocalTimeConverter();
    }

    protected override void ReleaseResources(bool disposing)
    {
        base.ReleaseResources(disposing);
        _framesToExport.Clear();

        foreach (var frame in _frameBuffer)
        {
            // The empty using block only disposes each buffered frame copy.
            using (frame) { }
        }

        _frameBuffer.Clear();

        _currentVideoFrame?.Dispose();
        _fishEyeProcessing.Dispose();
    }

    protected override void StartNewPart(String videoFilePath)
    {
        // Buffered frames are flushed first so they land in the current writer before it is
        // closed.
        FlushFrameBuffer();
        // Waiting for pending background closes ensures their segments are already in _tempFiles
        // before the list is snapshotted.
        _backgroundClose?.Wait();
        CloseWriter(Writer);
        var segments = new List<string>(); 
        lock (_tempFiles)
        {
            segments.AddRange(_tempFiles);
            _tempFiles.Clear();
        }
        ConcatenateVideoSegments(segments, videoFilePath);

        // The HEVC re-encode only runs when the writer format is H265 and IncludeTrailer is set.
        if (Writer.Format == FrameFormat.H265 && _restartInfo.IncludeTrailer)
        {
            CorrectFinalFileHeviceEncoding(videoFilePath);
        }
    }

    private void CorrectFinalFileHeviceEncoding(string sourceFile)
    {
        var optionalOptions = String.Empty;
        if (_restartInfo.CompressOutput)
        {
            // One quarter of the cores with a floor of one: 8 cores give 2 pools, and 2 cores give
            // 0, which is raised to 1.
            var threadCount = Math.Max(Environment.ProcessorCount / 4, 1);
            optionalOptions = string.Format("-x265-params pools={0}", threadCount);
        }

        var targetFileName = string.Format("resultvideo{0:N}.mp4", Guid.NewGuid());
        var targetPath = Path.Combine(TempDirectory, targetFileName);

        var encodingParameters = $"-i \"{sourceFile}\" " +
                                 "-vcodec hevc -b:v 1500k -tag:v hvc1 -c:a eac3 -b:a 224k " +
                                 optionalOptions + " \"" + targetPath + "\"";

        using (var nvrProcess = FFmpegProcess.Create(encodingParameters, FFmpegAppType.FilesConcatenation,
            sourceFile))
        {
            nvrProcess.WaitUntilExited();
        }           

        // If ffmpeg produced no output, the concatenated file is left as it was.
        if (!File.Exists(targetPath))
        {
            return;
        }
                        
        try
        {
            var exportSettingsSourcePath = Path.Combine(TempDirectory,
            String.Format("resultvideo{0:N}.mp4", Guid.NewGuid()));

            // The original is moved aside before the re-encoded file takes its path, and is
            // deleted afterwards; a failure is only logged and not rethrown.
            File.Move(sourceFile,  exportSettingsSourcePath);
            File.Move(targetPath, sourceFile);

            if (File.Exists(exportSettingsSourcePath))
            {
                File.Delete(exportSettingsSourcePath);
            }
        }
        catch (Exception ex)
        {                
            _logger.LogException(ex, "Error occurred when change hevc video tag to hvc1");
        }
    }

    /// <summary>
    /// Only counts the request; the duplicates are written at the next I-frame or MJPEG frame in
    /// ExportVideoFrameRoutine.
    /// </summary>
    protected override void DuplicateVideoFrame()
    {
        ++_clarifyFramesCount;
    }

    /// <summary>
    /// Re-adds the last stored video copy; does nothing before any video frame has been kept.
    /// </summary>
    protected override void RepresentVideoFrame()
    {
        if (_currentVideoFrame == null)
        {
            return;
        }
        
        Writer.AddRawVideoFrame(_currentVideoFrame);
    }

    protected override SaveFrameStatus ExportVideoFrameInternal(FrameRef frame)
    {
        _frameRateMonitor.RecordFrame(frame.FrameWrapper.TimeStamp);
        if (!_frameRateMonitor.IsFpsReady)
        {
            if (_frameRateMonitor.IsFpsChanged)  
            {
                // A rate change restarts the file when IncludeHeader is set or when the change is
                // not a jump; a jump without a header keeps the current writer.
                if (exportParameters.IncludeHeader || !_frameRateMonitor.IsFpsJump)
                {
                    // Clearing the flag makes FrameRate be reassigned from the monitor once the
                    // rate is ready again.
                    _clipTimeRestrictionsLogged = false;
                    RestartExportOnNewFile();
                }
            }                

            // Copies are buffered and written later by FlushFrameBuffer, which disposes them.
            _frameBuffer.Add(frame.GetCopy());
            return SaveFrameStatus.Success;
        }

        if (!_clipTimeRestrictionsLogged)
        {
            FrameRate = _frameRateMonitor.Fps;
            _clipTimeRestrictionsLogged = true;
        }

        // When exporting to several files and a new part begins, the segment list is emptied so
        // earlier segments are not concatenated into the next part.
        if (!exportParameters.ExportToOneFile && TryStartNewPart())
        {
            lock (_tempFiles)
            {
                _tempFiles.Clear();
            }
        }

        FlushFrameBuffer();

        return ExportVideoFrameRoutine(frame);
    }

    protected override SaveFrameStatus ExportSoundFrameInternal(FrameRef frame)
    {
        // Sound is buffered alongside video until the rate is known, so the flush replays both in
        // arrival order.
        if (!_frameRateMonitor.IsFpsReady)
        {
            _frameBuffer.Add(frame.GetCopy());
            return SaveFrameStatus.Success;
        }
        
        FlushFrameBuffer();

        return ProcessSoundFrameInternal(frame);            
    }

    private void FlushFrameBuffer()
    {
        if (!_frameBuffer.Any())
        {
            return;
        }

        // When the buffer is flushed before the monitor is ready, as StartNewPart does, the rate
        // is recalculated from what has been recorded so far.
        if (!_frameRateMonitor.IsFpsReady)
        {
            _frameRateMonitor.RecalculateFps();
            FrameRate = _frameRateMonitor.Fps;
        }

        // Statuses from replayed frames are ignored, and each copy is disposed after being
        // written.
        foreach (var bufferedFrame in _frameBuffer)
        {
            if (bufferedFrame.FrameWrapper.IsSoundFrame())
            {
                ProcessSoundFrameInternal(bufferedFrame);
            }
            else
            {
                ExportVideoFrameRoutine(bufferedFrame);
            }

            bufferedFrame.Dispose();
        }

        _frameBuffer.Clear();
    }

    private void RestartExportOnNewFile()
    {
        Mp4ArchiveExporter writer = Writer;
        var previousClose = _backgroundClose;
        // Each close is chained after the previous one, so writers finish and add their segments
        // in the order they were replaced.
        _backgroundClose = previousClose == null
            ? Task.Factory.StartNew(CloseWriterInBackground, writer)
            : previousClose.ContinueWith((t, s) => CloseWriterInBackground(s), writer);
        // The next video frame will configure the new writer, and sound handling restarts as if no
        // sound frame had been seen.
        needsWriterConfiguration = true;
        isFirstSoundFrame = true;
        // ResetWriter runs only after the old writer has been captured for the background task.
        ResetWriter();
    }

    private void CloseWriterInBackground(object state)
    {
        // All exceptions are caught, so the close task never faults and the Wait in StartNewPart
        // does not throw for them.
        try
        {
            if (state == null)
            {
                return;
            }

            CloseWriter((Mp4ArchiveExporter)state);
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, "Error occurred. Background close mp4 file.");
        }
    }

    /// <summary>
    /// Callback for the fisheye exporter; it stores a copy so RepresentVideoFrame can repeat the
    /// transformed frame.
    /// </summary>
    private SaveFrameStatus SaveFishEyeFrame(FrameRef frame)
    {
        _currentVideoFrame?.Dispose();
        _currentVideoFrame = frame.GetCopy();
        return ProcessVideoFrameInternal(frame);
    }

    private void ConcatenateVideoSegments(List<string> segments, string destinationFile)
    {
        // With no segments, IsWriteDeferred is left unchanged.
        if (segments.Count == 0)
        {
            return;
        }
        try
        {
            var concatenator = new VideoConcatenator();
            var concatResultFilePath =
                concatenator.ConcatenateFiles(segments, TempDirectory);

            // If the existing destination cannot be deleted, the write is marked deferred and the
            // concatenated result stays in the temp directory.
            if (!FileUtils.DeleteFile(destinationFile))
            {
                IsWriteDeferred = true;
                return;
            }

            try
            {
                File.Move(concatResultFilePath, destinationFile);
                IsWriteDeferred = false;
            }
            catch (Exception ex)
            {
                IsWriteDeferred = true;
                _logger.LogException(ex, "Error occurred. Video segments concatenation. Move file. Source file: (" +
                                           concatResultFilePath + ") Destination file:(" + destinationFile + ")");
            }
        }
        catch (Exception ex)
        {
            IsWriteDeferred = true;
            _logger.LogException(
                ex, "Error occurred. Video segments concatenation. Destination file: (" + destinationFile + ").");
        }
    }

    private void CloseWriter(Mp4ArchiveExporter writer)
    {
        if (writer == null)
        {
            return;
        }

        // Because the IsCompleted setter ORs the value, one writer needing fps correction keeps
        // IsCompleted true.
        IsCompleted = writer.NeedsFpsCorrection;
        lock (_tempFiles)
        {
            // Finish, conversion and recording happen under one lock, so the segment list never
            // holds a path whose conversion is still running.
            var partFilePath = writer.Finish();
            var concatenator = new VideoConcatenator();
            concatenator.ConvertToTransportStream(partFilePath, writer.Format);
            _tempFiles.Add(partFilePath + ".ts");
        }
    }

    private SaveFrameStatus ExportVideoFrameRoutine(FrameRef frame)
    {
        // Fisheye channels are decoded every time, and the exporter handles writer configuration
        // itself using needsWriterConfiguration.
        if (_fishEyeProcessing.HasEnabledTransformer(frame.SrcId))
        {
            using (var decodedFisheyeData = DecodeVideoFrame(frame))
            {
                return _fishEyeProcessing.ExportFishEye(decodedFisheyeData, needsWriterConfiguration, FrameRate, SaveFishEyeFrame);
            }
        }

        if (needsWriterConfiguration)
        {
            using (var decodedVideoFrame = DecodeVideoFrame(frame))
            {
                // An undecodable frame before configuration keeps its raw bytes and returns Error;
                // those bytes are written right after Configure succeeds.
                if (decodedVideoFrame == null)
                {
                    _framesToExport.Add(ReferencedBytesExtensions.ToByteArray(frame.FrameWrapper.UndecodedRefData));
                    return SaveFrameStatus.Error;
                }

                needsWriterConfiguration = false;
                Writer.HasSound = IsSoundReady;

                // The channel's time zone converts the frame's UTC timestamp into the local start
                // time given to the writer.
                var channelTimeZone = channelsById[frame.SrcId];
                _outInfoDateFormatter.TimeZone = channelTimeZone.TimeZone;
                var localTime = _outInfoDateFormatter.ConvertFromUtc(frame.FrameWrapper.TimeStamp);

                Writer.Configure(decodedVideoFrame.Width, decodedVideoFrame.Height, FrameRate,
                    FrameToFrame(frame.FrameWrapper.EncodingFormat), 
                    CompressionQuality.UltraFast, localTime, channelTimeZone.TimeZone, _restartInfo.CompressOutput);

                foreach (var frameWithAddedTimestamp in _framesToExport)
                {
                    Writer.WriteVideoBytes(frameWithAddedTimestamp, 0, frameWithAddedTimestamp.Length);
                }
                _framesToExport.Clear();
            }
        }

        _currentVideoFrame?.Dispose();
        _currentVideoFrame = frame.GetCopy();
        ProcessVideoFrameInternal(frame);

        // Pending duplicates are written as copies of this key frame; for example, three
        // DuplicateVideoFrame calls add it three more times, then the counter resets to zero.
        if (frame.FrameWrapper.IsMjpeg() || frame.FrameWrapper.IsIFrame())
        {
            for (var i = 0; i < _clarifyFramesCount; i++)
            {
                Writer.AddRawVideoFrame(frame);
            }
            _clarifyFramesCount = 0;
        }
        return SaveFrameStatus.Success;
    }

    /// <summary>
    /// H264 is checked first; any encoding not matched here falls back to Bmp.
    /// </summary>
    private static FrameFormat FrameToFrame(FrameEncodingFormats encodingFormat)
    {
        if (encodingFormat.IsH264Encoding())
            return FrameFormat.H264;

        if (encodingFormat == FrameEncodingFormats.BMP)
            return FrameFormat.Bmp;

        if (encodingFormat == FrameEncodingFormats.MJPEG)
            return FrameFormat.Mjpeg;

        if (encodingFormat.IsMpeg4Encoding())
            return FrameFormat.Mpeg4;

        if (encodingFormat.IsHevc())
            return FrameFormat.H265;

        if (encodingFormat.IsMxPeg())
            return FrameFormat.MxPeg;

        return FrameFormat.Bmp;
    }
}
