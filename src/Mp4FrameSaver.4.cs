/*
 * Writes MP4 output in segments while the frame rate is measured from video timestamps. Until
 * ExportState reports a calculated fps, copies of incoming frames are buffered; the first frame
 * after that, or FinishFile, replays the buffer in arrival order and later frames are written
 * directly. When the measured fps changes, the current writer is closed on a background task and a
 * new one created; each closed writer becomes a .ts segment recorded in _segmentFiles under
 * _fifoLock. FinishFile waits for those closes, closes the current writer, concatenates the
 * segments and moves the result to the destination. Queued repeat requests are written as extra
 * copies of the next key frame.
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
using Gardalor.Util;

internal class Mp4FrameSaver : ArchiveExportWriter
{
    /// <summary>
    /// Repeat requests waiting for the next I-frame or MJPEG frame; cleared after they are written.
    /// </summary>
    private int _pendingRepeatFrames;
    /// <summary>
    /// A copy owned by this class, disposed when replaced and in Dispose.
    /// </summary>
    private FrameRef _currentVideoFrame;
    /// <summary>
    /// Reset when the fps changes, so the next measured value is copied into _fps.
    /// </summary>
    private bool _fpsApplied;
    /// <summary>
    /// Guards _segmentFiles, which background close tasks and the calling thread both change.
    /// </summary>
    private readonly FifoLock _fifoLock;
    private readonly List<string> _segmentFiles;
    private readonly ExportState _exportState;
    private readonly IMcLogger _logger;
    /// <summary>
    /// Owns copies of frames held until fps is known; they are disposed on flush or Dispose.
    /// </summary>
    private readonly List<FrameRef> _frameBuffer = new List<FrameRef>();
    /// <summary>
    /// Raw data of frames that arrived while no writer could be opened because decoding failed;
    /// written into the writer right after it opens.
    /// </summary>
    private readonly List<byte[]> _pendingStreamData = new List<byte[]>();
    private readonly List<Task> _backgroundCloses = new List<Task>();

    public Mp4FrameSaver(IFrameDecoder syncDecoder, ISoundFragmentSource soundFrameConverter, Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
        : base(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame, ExportType.Mp4)
    {
        _fifoLock = new FifoLock();
        _segmentFiles = new List<string>();
        _exportState = new ExportState();
        _logger = ErrorLogger.GetLogger("ArchiveExportMp4");
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        _pendingStreamData.Clear();
        // The empty using block only disposes each buffered copy; this and the current frame are
        // released whatever the disposing flag.
        foreach (FrameRef bufferedFrame in _frameBuffer)
        {
            using (bufferedFrame)
            {
            }
        }
        _frameBuffer.Clear();
        _currentVideoFrame?.Dispose();
    }

    /// <summary>
    /// Buffered frames go into the current writer first. Waiting for background closes before
    /// closing the current writer puts their segments ahead of its segment in the list. With no
    /// segments nothing is concatenated.
    /// </summary>
    protected override void FinishFile(string destinationPath)
    {
        FlushFrameBuffer();
        Task.WaitAll(_backgroundCloses.ToArray());
        _backgroundCloses.Clear();
        CloseWriter(_writer);
        List<string> segments = new List<string>();
        try
        {
            _fifoLock.Enter();
            segments.AddRange(_segmentFiles);
            _segmentFiles.Clear();
        }
        finally
        {
            _fifoLock.Exit();
        }
        ConcatenateSegments(segments, destinationPath);
    }

    protected override void QueueRepeatFrame()
    {
        _pendingRepeatFrames++;
    }

    protected override void RepeatCurrentFrame()
    {
        if (_currentVideoFrame != null)
        {
            _writer.AddRawVideoFrame(_currentVideoFrame);
        }
    }

    protected override SaveFrameStatus ExportVideoFrameInternal(FrameRef frame)
    {
        _exportState.AddTimeStamp(frame.FrameWrapper.TimeStamp);
        if (!_exportState.IsFpsCalculated)
        {
            if (_exportState.FpsChanged)
            {
                _fpsApplied = false;
                // A changed fps starts a new file for a final export or after the first
                // measurement; the first measurement of a non-final export keeps the current
                // writer.
                if (exportParameters.isFinal || !_exportState.IsFirstMeasurement)
                {
                    StartNewFile();
                }
            }
            _frameBuffer.Add(frame.GetCopy());
            return SaveFrameStatus.Success;
        }
        if (!_fpsApplied)
        {
            _fps = _exportState.Fps;
            _fpsApplied = true;
        }
        // For uncompressed exports every directly written video frame drops the segments recorded
        // so far, so only segments added afterwards are concatenated.
        if (!exportParameters.isCompressed)
        {
            try
            {
                _fifoLock.Enter();
                _segmentFiles.Clear();
            }
            finally
            {
                _fifoLock.Exit();
            }
        }
        FlushFrameBuffer();
        return ExportVideoFrameRoutine(frame);
    }

    protected override SaveFrameStatus ExportSoundFrameInternal(FrameRef frame)
    {
        if (!_exportState.IsFpsCalculated)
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
        // If FinishFile flushes before enough timestamps arrived, fps is computed from what was
        // seen; per-frame statuses are ignored and frames are disposed only after all were
        // processed.
        if (!_exportState.IsFpsCalculated)
        {
            _exportState.CalculateFps();
            _fps = _exportState.Fps;
            _fpsApplied = true;
        }
        foreach (FrameRef bufferedFrame in _frameBuffer)
        {
            if (bufferedFrame.FrameWrapper.IsSoundFrame())
            {
                ProcessSoundFrameInternal(bufferedFrame);
            }
            else
            {
                ExportVideoFrameRoutine(bufferedFrame);
            }
        }
        foreach (FrameRef bufferedFrame in _frameBuffer)
        {
            bufferedFrame.Dispose();
        }
        _frameBuffer.Clear();
    }

    private SaveFrameStatus ExportVideoFrameRoutine(FrameRef frame)
    {
        // The first frame of a file is decoded to get width and height; the writer opens with
        // those, the current fps, UltraFast and the frame's local timestamp, then receives any
        // stashed raw data.
        if (needsNewFile)
        {
            using (IVideoFrame2 decodedFrame = DecodeVideoFrame(frame))
            {
                if (decodedFrame == null)
                {
                    _pendingStreamData.Add(FrameDataConverter.ToByteArray(frame.FrameWrapper.UndecodedRefData));
                    return SaveFrameStatus.Error;
                }
                needsNewFile = false;
                _writer.AudioParameters = _audioParameters;
                _writer.Open(((IVideoFrame)decodedFrame).Width, ((IVideoFrame)decodedFrame).Height, _fps, ToFrameFormat(frame.FrameWrapper.EncodingFormat), CompressionQuality.UltraFast, frame.FrameWrapper.TimeStamp.ToLocalTime());
                foreach (byte[] data in _pendingStreamData)
                {
                    _writer.WriteRawData(data, 0, data.Length);
                }
                _pendingStreamData.Clear();
            }
        }
        _currentVideoFrame?.Dispose();
        _currentVideoFrame = frame.GetCopy();
        ProcessVideoFrameInternal(frame);
        // E.g. with 3 queued repeats and a P-frame next, nothing extra is written; the next
        // I-frame is added 3 more times and the count returns to 0.
        if (frame.FrameWrapper.IsMjpeg() || frame.FrameWrapper.IsIFrame())
        {
            for (int i = 0; i < _pendingRepeatFrames; i++)
            {
                _writer.AddRawVideoFrame(frame);
            }
            _pendingRepeatFrames = 0;
        }
        return SaveFrameStatus.Success;
    }

    private void ConcatenateSegments(List<string> segments, string destinationPath)
    {
        if (segments.Count == 0)
        {
            return;
        }
        // A failed move is logged here with both paths and again by the outer catch, then
        // rethrown.
        try
        {
            SegmentConcatenator concatenator = new SegmentConcatenator();
            string concatenatedFile = concatenator.Concatenate(segments, _tempDirectory);
            try
            {
                File.Move(concatenatedFile, destinationPath);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "Error occurred. Video segments concatenation. " + string.Format("Move file. Source file: ({0}) Destination file:({1})", concatenatedFile, destinationPath));
                throw;
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, "Error occurred. Video segments concatenation. " + string.Format("Destination file: ({0}).", destinationPath));
            throw;
        }
    }

    private void CloseWriter(Mp4Writer writer)
    {
        if (writer == null)
        {
            return;
        }
        // Close, segment conversion and list append all happen under the lock, so concurrent
        // closes run one at a time.
        try
        {
            _fifoLock.Enter();
            string fileName = writer.Close();
            SegmentConcatenator concatenator = new SegmentConcatenator();
            concatenator.ConvertToSegment(fileName, writer.OutputFormat);
            _segmentFiles.Add(string.Format("{0}.ts", fileName));
        }
        finally
        {
            _fifoLock.Exit();
        }
    }

    private void StartNewFile()
    {
        Mp4Writer previousWriter = _writer;
        // The old writer is captured before CreateWriter and closed on a task with it as state;
        // needsNewFile makes the next video frame open the new writer.
        _backgroundCloses.Add(Task.Factory.StartNew(new Action<object>(CloseWriterInBackground), previousWriter));
        needsNewFile = true;
        closeRequested = true;
        CreateWriter();
    }

    private void CloseWriterInBackground(object state)
    {
        try
        {
            if (state == null)
            {
                return;
            }
            CloseWriter((Mp4Writer)state);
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
    /// I, P and B variants map to one format each; any other encoding falls back to Bmp.
    /// </summary>
    private static FrameFormat ToFrameFormat(FrameEncodingFormats encodingFormat)
    {
        if (encodingFormat == FrameEncodingFormats.H264_I || encodingFormat == FrameEncodingFormats.H264_P)
        {
            return FrameFormat.H264;
        }
        if (encodingFormat == FrameEncodingFormats.BMP)
        {
            return FrameFormat.Bmp;
        }
        if (encodingFormat == FrameEncodingFormats.MJPEG)
        {
            return FrameFormat.Mjpeg;
        }
        if (encodingFormat == FrameEncodingFormats.MPEG4_I || encodingFormat == FrameEncodingFormats.MPEG4_P)
        {
            return FrameFormat.Mpeg4;
        }
        if (encodingFormat == FrameEncodingFormats.HevcB || encodingFormat == FrameEncodingFormats.HevcI || encodingFormat == FrameEncodingFormats.HevcP)
        {
            return FrameFormat.H265;
        }
        return FrameFormat.Bmp;
    }
}
