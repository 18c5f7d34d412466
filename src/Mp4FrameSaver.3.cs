/*
 * Exports video to MP4 in segments. While FpsDetector has no rate, frames are copied into a
 * buffer; once a rate is known, the buffer is flushed and frames are written directly. A gap seen
 * before the rate is known can close the current writer on a chained background task and start a
 * new writer. Each closed writer's file is converted to a .ts segment whose name is recorded in
 * _segmentFiles, which the background tasks and the caller share under a lock. MoveResultFile
 * flushes the buffer, waits for pending closes, closes the current writer and concatenates the
 * segments into the destination.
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


class Mp4FrameSaver : ArchiveExportBase
{
	/// <summary>
	/// WriteFrameBuffer increments this count. The next I-frame or MJPEG frame is then added that
	/// many extra times and the count resets, so three calls produce three extra copies.
	/// </summary>
	private int _framesToRepeat;

	/// <summary>
	/// A copy of the last video frame routed for writing, which WriteJpegBytes writes again.
	/// </summary>
	private FrameRef _currentVideoFrame;

	private bool _fpsApplied;

	private readonly List<string> _segmentFiles;

	private readonly FpsDetector _fpsDetector;

	private readonly IMcLogger _logger;

	private readonly List<FrameRef> _frameBuffer = new List<FrameRef>();

	/// <summary>
	/// Reference data from frames that could not be decoded before the writer was opened. It is
	/// written raw right after Open and then cleared.
	/// </summary>
	private readonly List<byte[]> _pendingRefData = new List<byte[]>();

	private Task _closeTask;

	public Mp4FrameSaver(PolicySyncArchiveDecoder syncDecoder, ISoundFrameProvider soundFrameConverter, Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
		:
			base(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame, ExportType.Mp4)
	{
		_segmentFiles = new List<string>();
		_fpsDetector = new FpsDetector();
		_logger = LogHost.GetLogger2("ArchiveExportMp4");
	}

	protected override void DisposeInternal(bool disposing)
	{
		base.DisposeInternal(disposing);

		_pendingRefData.Clear();

		foreach (FrameRef bufferedFrame in _frameBuffer)
		{
			bufferedFrame?.Dispose();
		}

		_frameBuffer.Clear();
		_currentVideoFrame?.Dispose();
	}

	protected override void MoveResultFile(string destinationFile)
	{
		FlushFrameBuffer();
		Task closeTask = _closeTask;
		if (closeTask != null)
		{
			// Waiting for the background closes before closing the current writer keeps earlier
			// segments ahead of the last one in _segmentFiles.
			closeTask.Wait();
		}
		CloseWriter(Mp4Writer);

		List<string> segments = new List<string>();
		lock (_segmentFiles)
		{
			segments.AddRange(_segmentFiles);
			_segmentFiles.Clear();
		}

		ConcatenateSegments(segments, destinationFile);
	}

	protected override void WriteFrameBuffer()
	{
		_framesToRepeat++;
	}

	protected override void WriteJpegBytes()
	{
		if (_currentVideoFrame != null)
		{
			Mp4Writer.AddRawVideoFrame(_currentVideoFrame);
		}
	}

	protected override SaveFrameStatus ExportVideoFrameInternal(FrameRef frame)
	{
		_fpsDetector.AddTimeStamp(frame.FrameWrapper.TimeStamp);

		if (!_fpsDetector.IsFpsDetected)
		{
			if (_fpsDetector.IsGapDetected)
			{
				_fpsApplied = false;

				// The writer restarts on a gap when SplitOnGaps is set or when this is not the
				// first detection.
				if (exportParameters.SplitOnGaps || !_fpsDetector.IsFirstDetection)
				{
					RestartWriter();
				}
			}

			// Buffered frames are copies, which are disposed either when the buffer is flushed or
			// in DisposeInternal.
			_frameBuffer.Add(frame.GetCopy());
			return SaveFrameStatus.Success;
		}

		if (!_fpsApplied)
		{
			Fps = _fpsDetector.Fps;
			_fpsApplied = true;
		}

		// When segments are not merged, starting a new file discards the earlier segment names, so
		// only the newest file's segments get joined.
		if (!exportParameters.MergeSegments && IsNewFileStarted())
		{
			lock (_segmentFiles)
			{
				_segmentFiles.Clear();
			}
		}

		// Buffered frames are written before the current one to keep their order.
		FlushFrameBuffer();
		return ExportVideoFrameRoutine(frame);
	}

	protected override SaveFrameStatus ExportSoundFrameInternal(FrameRef frame)
	{
		if (!_fpsDetector.IsFpsDetected)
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

		// A flush before detection has finished, such as at the end of a short export, forces
		// detection from the timestamps collected so far.
		if (!_fpsDetector.IsFpsDetected)
		{
			_fpsDetector.CompleteDetection();
			Fps = _fpsDetector.Fps;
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

			if (!ReferenceEquals(bufferedFrame, _currentVideoFrame))
			{
				bufferedFrame.Dispose();
			}
		}

		_frameBuffer.Clear();
	}

	private SaveFrameStatus ExportVideoFrameRoutine(FrameRef frame)
	{
		// The writer opens lazily with the width and height of the first frame that decodes. Until
		// then frames return Error, and during a flush that status is ignored.
		if (NeedsWriterInit)
		{
			using (IDecodedVideoFrame decodedFrame = DecodeVideoFrame(frame))
			{
				if (decodedFrame == null)
				{
					_pendingRefData.Add(RefDataCopier.Copy(frame.FrameWrapper.UndecodedRefData));
					return SaveFrameStatus.Error;
				}

				NeedsWriterInit = false;
				Mp4Writer.SoundParameters = SoundParameters;
				Mp4Writer.Open(decodedFrame.Width, decodedFrame.Height, Fps, ToFrameFormat(frame.FrameWrapper.EncodingFormat), CompressionQuality.UltraFast, frame.FrameWrapper.TimeStamp.ToLocalTime());

				foreach (byte[] refData in _pendingRefData)
				{
					Mp4Writer.WriteRawData(refData, 0, refData.Length);
				}

				_pendingRefData.Clear();
			}
		}

		_currentVideoFrame?.Dispose();
		_currentVideoFrame = frame.GetCopy();
		ProcessVideoFrameInternal(frame);

		if (frame.FrameWrapper.IsMjpeg() || frame.FrameWrapper.IsIFrame())
		{
			for (int i = 0; i < _framesToRepeat; i++)
			{
				Mp4Writer.AddRawVideoFrame(frame);
			}

			_framesToRepeat = 0;
		}

		return SaveFrameStatus.Success;
	}

	private void ConcatenateSegments(List<string> segments, string destinationFile)
	{
		// With no segments the method returns without creating any destination file.
		if (segments.Count == 0)
		{
			return;
		}

		try
		{
			SegmentConcatenator concatenator = new SegmentConcatenator();
			string concatenatedFile = concatenator.Concatenate(segments, TempDirectory);

			try
			{
				// Failures are logged and rethrown, so a failed join or move, which leaves no
				// destination file, fails the call.
				File.Move(concatenatedFile, destinationFile);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex, "Error occurred. Video segments concatenation. " + string.Format("Move file. Source file: ({0}) Destination file:({1})", concatenatedFile, destinationFile));
				throw;
			}
		}
		catch (Exception ex)
		{
			_logger.LogException(ex, "Error occurred. Video segments concatenation. " + string.Format("Destination file: ({0}).", destinationFile));
			throw;
		}
	}

	private void CloseWriter(Mp4FileWriter writer)
	{
		if (writer == null)
		{
			return;
		}

		// Through the OR-ing setter, a single closed writer that reports end of processing latches
		// EndProcessing for this saver.
		EndProcessing = writer.EndProcessing;

		lock (_segmentFiles)
		{
			string fileName = writer.Close();
			SegmentConcatenator concatenator = new SegmentConcatenator();
			concatenator.ConvertToTransportStream(fileName, writer.Duration);
			_segmentFiles.Add(string.Format("{0}.ts", fileName));
		}
	}

	private void RestartWriter()
	{
		Mp4FileWriter writer = Mp4Writer;
		Task previousClose = _closeTask;
		// Each close is chained after the previous one, so closes run one at a time and segment
		// names are added in order.
		_closeTask = previousClose == null
			? Task.Factory.StartNew(CloseWriterInBackground, writer)
			: previousClose.ContinueWith(t => CloseWriterInBackground(writer));
		NeedsWriterInit = true;
		WriterRestarted = true;
		CreateMp4Writer();
	}

	private void CloseWriterInBackground(object state)
	{
		try
		{
			// The state is null when no writer existed before the restart.
			if (state == null)
			{
				return;
			}

			CloseWriter((Mp4FileWriter)state);
		}
		catch (ThreadAbortException)
		{
		}
		catch (Exception ex)
		{
			_logger.LogException(ex, "Error occurred. Background close mp4 file.");
		}
	}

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
		if (encodingFormat == FrameEncodingFormats.MxPegI || encodingFormat == FrameEncodingFormats.MxPegP)
		{
			return FrameFormat.MxPeg;
		}
		// Any format not listed falls back to Bmp.
		return FrameFormat.Bmp;
	}
}
