/*
 * Feeds video bytes to an ffmpeg process through a named pipe and lets ffmpeg write the resulting
 * file. Open creates the pipe server, builds the command line, starts ffmpeg and blocks until it
 * connects; Write streams bytes, holding them in a growing buffer while the pipe is disconnected;
 * Close2 flushes that buffer, closes the pipe so ffmpeg sees end of input, and waits for it to
 * exit. IsOpen guards all three, so calls out of order are ignored.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;

internal class VideoPipeWriter
{
	/// <summary>
	/// Set by Open: H264 when ffmpeg re-encodes, otherwise the input format.
	/// </summary>
	public FrameFormat OutputFormat;

	public readonly string VideoFilePath;

	private FfmpegProcess _ffmpegProcess;

	private readonly string _pipeName;

	private NamedPipeServerStream _pipe;

	private readonly bool _reencode;

	/// <summary>
	/// Holds bytes written while the pipe is disconnected; only the first _pendingLength bytes are
	/// valid.
	/// </summary>
	private byte[] _pendingBuffer;

	private int _pendingLength;

	private readonly IMcLogger _logger;

	private bool _isOpen;

	public VideoPipeWriter(string directory, string extension, bool reencode, Guid id)
	{
		_reencode = reencode;
		_logger = LogHost.GetLogger2("ArchiveExportMp4");
		// The "N" format gives 32 hex digits without hyphens, so file and pipe names built from
		// different ids do not collide.
		string name = string.Format("video{0}.{1}", id.ToString("N"), extension);
		VideoFilePath = Path.Combine(directory, name);
		_pipeName = string.Format("videopipe{0}", id.ToString("N"));
	}

	public bool IsOpen
	{
		get
		{
			return _isOpen;
		}
		private set
		{
			_isOpen = value;
		}
	}

	public void Open(int width, int height, double frameRate, FrameFormat format, CompressionQuality quality, DateTime startTime)
	{
		if (!IsOpen)
		{
			IsOpen = true;
			_pipe = new NamedPipeServerStream(_pipeName, PipeDirection.Out, -1, PipeTransmissionMode.Byte, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
			string arguments = BuildArguments(format, _reencode, width, height, frameRate, quality, startTime, _pipeName, VideoFilePath, out OutputFormat);
			_ffmpegProcess = FfmpegProcess.Start(arguments, FFmpegAppType.StreamWrite, VideoFilePath);
			// ffmpeg is started first because it is the client that connects to this pipe as its
			// input.
			_pipe.WaitForConnection();
		}
	}

	public void Write(byte[] data, int offset, int count)
	{
		if (!IsOpen)
		{
			return;
		}
		try
		{
			if (!_pipe.IsConnected)
			{
				if (_pendingBuffer == null)
				{
					// Capacity is twice the needed size: a first 1000-byte write allocates 2000
					// bytes; a further 1500 bytes needs 2500, so the buffer grows to 5000.
					_pendingBuffer = new byte[count * 2];
				}
				else
				{
					int capacity = _pendingBuffer.Length;
					int required = _pendingLength + count;
					if (capacity < required)
					{
						Array.Resize(ref _pendingBuffer, required * 2);
					}
				}
				Buffer.BlockCopy(data, offset, _pendingBuffer, _pendingLength, count);
				_pendingLength += count;
			}
			else
			{
				if (_pendingLength != 0)
				{
					_pipe.Write(_pendingBuffer, 0, _pendingLength);
					_pendingLength = 0;
				}
				_pipe.Write(data, offset, count);
			}
		}
		catch (Exception ex)
		{
			// Failures are logged and swallowed, so callers are not told the bytes were not
			// written.
			_logger.LogException(ex, "Error occurred. Write video bytes to video pipe.");
		}
	}

	public void Close2()
	{
		if (!IsOpen)
		{
			return;
		}
		IsOpen = false;
		try
		{
			FlushPendingBuffer();
			_pipe?.Close();
			_pipe?.Dispose();
			// Closing the pipe ends ffmpeg's input, which lets it finish the file; the wait has no
			// timeout.
			_ffmpegProcess?.WaitForExit();
			_ffmpegProcess?.Dispose();
		}
		catch (Exception e)
		{
			_logger.LogException(e, "Error occurred. Close video pipe and wait ffmpeg task completion. ");
		}
	}

	private void FlushPendingBuffer()
	{
		if (_pendingLength != 0 && _pipe != null)
		{
			if (!_pipe.IsConnected)
			{
				_pipe.WaitForConnection();
			}
			_pipe.Write(_pendingBuffer, 0, _pendingLength);
			_pendingLength = 0;
		}
	}

	private static string BuildArguments(FrameFormat format, bool reencode, int width, int height, double frameRate, CompressionQuality quality, DateTime startTime, string pipeName, string outputPath, out FrameFormat outputFormat)
	{
		string codecArgs = " -c:v copy";
		bool encoding = false;
		// Default and MxPeg input are always re-encoded with libx264; the preset is the quality
		// name in lower case, e.g. UltraFast gives "ultrafast".
		if (reencode || format == default(FrameFormat) || format == FrameFormat.MxPeg)
		{
			codecArgs = string.Format(" -pix_fmt yuv420p -c:v libx264 -preset {0}", quality.ToString().ToLowerInvariant());
			encoding = true;
		}
		string inputFormat = GetInputFormat(format);
		// Re-encoding raises an output rate below 1 to 1: an input rate of 0.5 stays on the input
		// while the output uses -r 1.
		double outputFrameRate = (reencode && frameRate < 1.0) ? 1.0 : frameRate;
		// When copying the stream, ffmpeg may probe up to 6 MB of input to detect stream
		// parameters.
		string probeArgs = encoding ? string.Empty : " -probesize 6M";
		string inputArgs = string.Format(" -f {0}{1} -r {2} -i \\\\.\\pipe\\{3}", inputFormat, probeArgs, frameRate.ToString(CultureInfo.InvariantCulture), pipeName);
		if (format == FrameFormat.MxPeg)
		{
			// Maps every stream of the input except its first audio stream.
			inputArgs += " -map 0 -map -0:a:0";
		}
		string outputArgs = string.Format(" -s {0}x{1} -r {2} \"{3}\"", width, height, outputFrameRate.ToString(CultureInfo.InvariantCulture), outputPath);
		outputFormat = (encoding ? FrameFormat.H264 : format);
		// The timecode is hours, minutes, seconds and hundredths from the start time, with colons
		// escaped for the drawtext filter.
		string timecode = string.Format("{0}\\:{1}\\:{2}\\:{3}", startTime.ToString("HH"), startTime.ToString("mm"), startTime.ToString("ss"), startTime.ToString("ff"));
		string datePrefix = $"{startTime.ToString("yyyy")}_{startTime.ToString("MM")}_{startTime.ToString("dd")}_";
		// The overlay is added only when re-encoding a known format at 1 frame per second or more.
		string overlayArgs = (format == default(FrameFormat) || !reencode || frameRate < 1.0) ? string.Empty : $" -vf \"drawtext=fontfile=ffmpeg/bin/timestamp.ttf:timecode='{timecode}':rate={outputFrameRate.ToString(CultureInfo.InvariantCulture)}:text='{datePrefix}':tc24hmax=1:fontsize=24:x=0:y=0:boxcolor=0x000000AA:box=1:fontcolor='white'\"";
		return $"-y{inputArgs}{codecArgs}{overlayArgs}{outputArgs}";
	}

	private static string GetInputFormat(FrameFormat format)
	{
		string formatName;
		switch (format)
		{
		case FrameFormat.Bmp:
			formatName = "image2pipe";
			break;
		case FrameFormat.H264:
			formatName = "h264";
			break;
		case FrameFormat.Mjpeg:
			formatName = "mjpeg";
			break;
		case FrameFormat.Mpeg4:
			formatName = "m4v";
			break;
		case FrameFormat.H265:
			formatName = "hevc";
			break;
		case FrameFormat.MxPeg:
			formatName = "mxg";
			break;
		default:
			formatName = string.Empty;
			break;
		}
		return formatName;
	}
}
