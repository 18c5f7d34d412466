/*
 * Streams video frame bytes to a child ffmpeg process over a named pipe, and ffmpeg writes them to
 * a file, either copying the incoming compressed stream or re-encoding it. Start builds the pipe
 * server and the ffmpeg command line, launches ffmpeg and blocks until it connects. WriteFrame
 * forwards each frame, holding bytes in a growing array while the pipe reports no connection. Stop
 * writes the held bytes, closes the pipe and waits for ffmpeg. BuildArguments picks copy or
 * encode, assembles the input, codec, filter and output parts, and reports the stream format
 * written through OutputFormat.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Windows;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;

internal class VideoPipeWriter {
    public readonly string VideoFilePath;
    private FFmpegProcess _ffmpegProcess;
    private readonly string _pipeName;
    /// <summary>
    /// Filled by Start through BuildArguments' out parameter. It names the codec in the written
    /// file: for example H264 for copied H264 input, and also H264 for encoded MxPeg input.
    /// </summary>
    public FrameFormat OutputFormat;

    private NamedPipeServerStream _pipe;
    private readonly bool _forceEncoding;
    /// <summary>
    /// Held bytes occupy only the first _pendingLength bytes of this array; a flush resets the
    /// length and keeps the array for reuse.
    /// </summary>
    private byte[] _pendingBuffer;

    private int _pendingLength;

    private readonly IMcLogger _logger;

    private bool _isStarted;

    public VideoPipeWriter(string folder, string extension, bool forceEncoding, Guid id) {
        _forceEncoding = forceEncoding;
        _logger = LogHost.GetLogger2("ArchiveExportMp4");

        var fileName = "video" + id.ToString("N") + "." + extension;

        VideoFilePath = Path.Combine(folder, fileName);

        _pipeName = "videopipe" + id.ToString("N");
    }

    public bool IsStarted {
        get {
            return _isStarted;
        }
        private set {
            _isStarted = value;
        }
    }

    public void Start(int width, int height, double frameRate, FrameFormat frameFormat, CompressionQuality quality, DateTime startTime, TimeZoneInfo timeZone, WatermarkInfo watermark, bool limitThreads = false) {
        if ( IsStarted ) {
            return;
        }
        IsStarted = true;

        _pipe = new NamedPipeServerStream(_pipeName, PipeDirection.Out, -1, PipeTransmissionMode.Byte, PipeOptions.WriteThrough | PipeOptions.Asynchronous);

        // OutputFormat is set here as a side effect of building the command line.
        var arguments = BuildArguments(frameFormat, _forceEncoding, width, height, frameRate, quality, startTime, _pipeName, VideoFilePath, timeZone, watermark, limitThreads, out OutputFormat);

        _ffmpegProcess = FFmpegProcess.Create(arguments, FFmpegAppType.StreamWrite, VideoFilePath);
        _pipe.WaitForConnection();
    }

    public void WriteFrame(byte[] data, int offset, int count) {
        if ( !IsStarted ) {
            return;
        }

        try {
            if ( !_pipe.IsConnected ) {
                if ( _pendingBuffer == null ) {
                    // The first held frame gets twice its own size as room. Later frames grow the
                    // array to twice the required length, and only when it is too small. For
                    // example, frames of 100 and then 150 bytes give capacity 200, then a required
                    // 250, which resizes the array to 500.
                    _pendingBuffer = new byte[count*2];
                } else {
                    var capacity = _pendingBuffer.Length;
                    var required = _pendingLength + count;
                    if ( capacity < required ) {
                        Array.Resize(ref _pendingBuffer, required*2);
                    }
                }
                Buffer.BlockCopy(data, offset, _pendingBuffer, _pendingLength, count);
                _pendingLength += count;
            } else {
                // Held bytes go out first, which keeps frames in order in the stream.
                if ( _pendingLength != 0 ) {
                    _pipe.Write(_pendingBuffer, 0, _pendingLength);
                    _pendingLength = 0;
                }
                _pipe.Write(data, offset, count);
            }
        } catch ( Exception ex ) {
            _logger.LogException(ex, "Error occurred. Write video bytes to video pipe.");
        }
    }

    public void Stop() {
        if ( !IsStarted ) {
            return;
        }
        IsStarted = false;

        try {
            FlushPendingBytes();

            // Closing the pipe ends ffmpeg's input, so it must come before waiting for ffmpeg to
            // exit.
            _pipe?.Close();
            _pipe?.Dispose();
            _ffmpegProcess?.WaitUntilExited();
            _ffmpegProcess?.Dispose();
        } catch ( Exception ex ) {
            _logger.LogException(ex, "Error occurred. Close video pipe and wait ffmpeg task completion. ");
        }
    }

    private void FlushPendingBytes() {
        if ( _pendingLength == 0 || _pipe == null ) {
            return;
        }

        if ( !_pipe.IsConnected ) {
            _pipe.WaitForConnection();
        }
        _pipe.Write(_pendingBuffer, 0, _pendingLength);
        _pendingLength = 0;
    }

    private static string BuildArguments(FrameFormat format, bool forceEncoding, int width, int height, double frameRate, CompressionQuality quality, DateTime startTime, string pipeName, string outputPath, TimeZoneInfo timeZone, WatermarkInfo watermark, bool limitThreads, out FrameFormat outputFormat) {
        string threadParams = "";

        if ( limitThreads ) {
            // Uses one thread per four logical processors, with at least one: 16 processors give
            // 4, and 2 give 0, raised to 1. The same count goes to both the x264 and x265 options,
            // so it applies whichever encoder is picked.
            var calculatedThreadCount = Math.Max(Environment.ProcessorCount / 4, 1);
            threadParams = string.Format("-x264-params threads={0} -x265-params pools={0}", calculatedThreadCount);
        }

        var codecArguments = " -c:v copy";

        // Input is re-encoded when encoding is forced, when no format is set, or for MxPeg and
        // Yuv12. Other formats are stream-copied.
        var needEncoding = forceEncoding || format == default(FrameFormat) || format == FrameFormat.MxPeg || format == FrameFormat.Yuv12;

        if ( needEncoding ) {
            var encoder = GetEncoder(format);
            // Encoding always outputs yuv420p at a fixed -crf 28. The preset is the lowercased
            // quality enum name, so the enum member names must match ffmpeg preset names.
            codecArguments = " -pix_fmt yuv420p -c:v " + encoder + " " + threadParams + " -preset " + quality.ToString().ToLowerInvariant();

            codecArguments += " -crf 28";
        }

        var inputFormat = GetInputFormat(format);

        // A forced encode below 1 fps is raised to 1 fps at the output: 0.5 gives 1. Without
        // forcing, 0.5 stays 0.5.
        var outputFrameRate = (forceEncoding && frameRate < 1) ? 1 : frameRate;

        // A stream copy gets a 6M probe size, so ffmpeg reads more of the input before fixing its
        // stream parameters.
        var probeSize = needEncoding ? string.Empty : " -probesize 6M";

        var pipePath = @"\\.\pipe\" + pipeName;

        // Raw Yuv12 frames carry no dimensions, so the size is given before -i.
        var inputSize = format == FrameFormat.Yuv12 ? string.Format(" -s {0}x{1} ", width, height) : string.Empty;

        // Rates use the invariant culture, so 12.5 is always written as "12.5" and never with a
        // decimal comma.
        var inputArguments = " -f " + inputFormat + inputSize + probeSize + " -r " + frameRate.ToString(CultureInfo.InvariantCulture) + " -i " + pipePath;

        if ( format == FrameFormat.MxPeg ) {
            // Maps every input stream, then drops the first audio stream, so only video is
            // written.
            inputArguments += " -map 0 -map -0:a:0";
        }

        var outputArguments = string.Format(" -s {0}x{1} -r {2} \"{3}\"", width, height, outputFrameRate.ToString(CultureInfo.InvariantCulture), outputPath);

        outputFormat = GetOutputFormat(forceEncoding, format);

        var filterArguments = BuildFilterComplex(format, startTime, timeZone, forceEncoding, frameRate, outputFrameRate, watermark, width, height);

        var watermarkInput = watermark.NeedToInsertWatermark ? " -i \"" + watermark.WatermarkText + "\"" : string.Empty;

        return "-y" + inputArguments + codecArguments + filterArguments + outputArguments + watermarkInput;
    }

    private static string GetInputFormat(FrameFormat format) {
        string result;
        switch ( format ) {
            case FrameFormat.Bmp:
                result = "image2pipe";
                break;
            case FrameFormat.H264:
                result = "h264";
                break;
            case FrameFormat.Mjpeg:
                result = "mjpeg";
                break;
            case FrameFormat.Mpeg4:
                result = "m4v";
                break;
            case FrameFormat.H265:
                result = "hevc";
                break;
            case FrameFormat.MxPeg:
                result = "mxg";
                break;
            case FrameFormat.Yuv12:
                // Raw frames also need their pixel format after -f, so it is part of the returned
                // text.
                result = "rawvideo -pix_fmt yuv420p";
                break;
            default:
                result = string.Empty;
                break;
        }
        return result;
    }

    /// <summary>
    /// H265 is encoded with libx265; every other format, including MxPeg, Yuv12 and the default,
    /// uses libx264.
    /// </summary>
    private static string GetEncoder(FrameFormat format) {
        string result;
        switch ( format ) {
            case FrameFormat.H264:
                result = "libx264";
                break;
            case FrameFormat.H265:
                result = "libx265";
                break;
            default:
                result = "libx264";
                break;
        }

        return result;
    }

    /// <summary>
    /// Mirrors the copy-or-encode choice in BuildArguments. The default format becomes H264, copied
    /// formats keep their value, and encoded formats become H265 for H265 input and H264 for
    /// everything else.
    /// </summary>
    private static FrameFormat GetOutputFormat(bool forceEncoding, FrameFormat format) {
        if ( format == default(FrameFormat) ) {
            return FrameFormat.H264;
        }
        if ( !forceEncoding && format != FrameFormat.MxPeg && format != FrameFormat.Yuv12 ) {
            return format;
        }
        switch ( format ) {
            case FrameFormat.H264:
                return FrameFormat.H264;
            case FrameFormat.H265:
                return FrameFormat.H265;
            default:
                return FrameFormat.H264;
        }
    }

    private static string BuildFilterComplex(FrameFormat format, DateTime startTime, TimeZoneInfo timeZone, bool forceEncoding, double frameRate, double outputFrameRate, WatermarkInfo watermark, int width, int height) {
        var builder = new StringBuilder();

        if ( watermark.NeedToInsertWatermark ) {
            var watermarkFilter = BuildWatermarkFilter(watermark, width, height);
            builder.Append(watermarkFilter);
        }

        var timestampFilter = BuildTimestampFilter(format, startTime, timeZone, forceEncoding, frameRate, outputFrameRate);

        // The comma chains the watermark overlay into drawtext only when both filters exist. With
        // neither filter, no -filter_complex option is emitted at all.
        if ( builder.Length > 0 && !string.IsNullOrEmpty(timestampFilter) ) {
            builder.Append(", ");
        }
        builder.Append(timestampFilter);

        if ( builder.Length > 0 ) {
            builder.Insert(0, " -filter_complex \"");
            builder.Append("\"");
        }

        return builder.ToString();
    }

    private static string BuildTimestampFilter(FrameFormat format, DateTime startTime, TimeZoneInfo timeZone, bool forceEncoding, double frameRate, double outputFrameRate) {
        // The timestamp is drawn only when encoding is forced, a format is set and the rate is at
        // least 1 fps. Filters cannot run on a stream that is copied with -c:v copy.
        if ( format == default(FrameFormat) || !forceEncoding || frameRate < 1 ) {
            return string.Empty;
        }

        // The backslashes escape colons for ffmpeg's filter parser. drawtext then advances this
        // start timecode at outputFrameRate, and tc24hmax=1 wraps it at 24 hours.
        var timecode = string.Format("{0:HH}\\:{1:mm}\\:{2:ss}\\:{3:ff}", startTime, startTime, startTime, startTime);
        var offset = TimeZoneExtensions.ToUtcOffsetString(timeZone).Replace(":", "\\:");
        var date = startTime.ToString("yyyy_MM_dd_");

        // The overlay shows the UTC offset and the date, each followed by an underscore, then the
        // running timecode. It sits in the top-left corner on a translucent black box, and the
        // font path is resolved from the executable's folder.
        return "drawtext=fontfile=ffmpeg/bin/timestamp.ttf:timecode='" + timecode + "':rate=" + outputFrameRate.ToString(CultureInfo.InvariantCulture) + ":text='" + offset + "_" + date + "':tc24hmax=1:fontsize=24:x=0:y=0:boxcolor=0x000000AA:box=1:fontcolor='white'";
    }


    private static string BuildWatermarkFilter(WatermarkInfo watermark, int width, int height) {
        var frameSize = new Size(width, height);

        var watermarkSize = ImageSizeCalculator.CalculateWatermarkSize(watermark.WatermarkSize, frameSize);

        // Places the watermark flush with the bottom-right corner: a 1920x1080 frame with a
        // 200x100 watermark gives overlay=1720:980. The int casts drop any fractions.
        var x = width - watermarkSize.Width;
        var y = height - watermarkSize.Height;

        return string.Format("[1:v] scale={0}:{1} ", (int)watermarkSize.Width, (int)watermarkSize.Height) +
            string.Format("[watermark]; [0:v][watermark] overlay={0}:{1}", (int)x, (int)y);
    }
}
