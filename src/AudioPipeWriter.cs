/*
 * Streams raw PCM audio to a child ffmpeg process through a named pipe, and ffmpeg encodes it into
 * a file whose name comes from the given id. Start creates the pipe server, launches ffmpeg with
 * that pipe as its input, and blocks until ffmpeg connects. WriteSamples then pushes each buffer,
 * holding bytes in a list while the pipe reports no connection. Stop writes any held bytes, closes
 * the pipe and waits for ffmpeg to exit. The IsStarted flag makes writes before Start or after
 * Stop do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;

internal class AudioPipeWriter {
    /// <summary>
    /// Holds bytes that arrived while the pipe was not connected; it is null when nothing is held,
    /// so the null check tells whether a flush is needed.
    /// </summary>
    private List<byte> _pendingBytes;
    private NamedPipeServerStream _pipe;
    private FFmpegProcess _ffmpegProcess;

    private readonly string _pipeName;

    private readonly IMcLogger _logger;

    private bool _isStarted;
    public readonly string AudioFilePath;

    /// <summary>
    /// The file name and the pipe name both use the id as 32 hex digits without hyphens, so writers
    /// with different ids do not collide.
    /// </summary>
    public AudioPipeWriter(string folder, string extension, Guid id) {
        _logger = LogHost.GetLogger2("ArchiveExportMp4");
        string fileName = "audio" + id.ToString("N") + "." + extension;
        AudioFilePath = Path.Combine(folder, fileName);
        _pipeName = "soundpipe" + id.ToString("N");
    }

    public bool IsStarted {
        get {
            return _isStarted;
        }
        private set {
            _isStarted = value;
        }
    }

    public void Start(int sampleRate, int channels, int bitRate) {
        if ( IsStarted ) {
            return;
        }
        IsStarted = true;
        // Out-only server pipe, where -1 asks for the maximum number of instances; ffmpeg connects
        // as the reading client.
        _pipe = new NamedPipeServerStream(_pipeName, PipeDirection.Out, -1, PipeTransmissionMode.Byte, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
        var arguments = BuildArguments(sampleRate, channels, bitRate, _pipeName, AudioFilePath);
        _ffmpegProcess = FFmpegProcess.Create(arguments, FFmpegAppType.StreamWrite, AudioFilePath);
        // The pipe exists before ffmpeg starts, so ffmpeg's -i path can open it; this call blocks
        // the caller until ffmpeg has connected.
        _pipe.WaitForConnection();
    }

    public void WriteSamples(IAudioBuffer audioBuffer) {
        if ( !IsStarted ) {
            return;
        }
        try {
            var data = audioBuffer.Data;
            if ( !_pipe.IsConnected ) {
                if ( _pendingBytes == null ) {
                    _pendingBytes = new List<byte>();
                }
                _pendingBytes.AddRange(data);
            } else {
                // Held bytes are written first, so ffmpeg receives samples in the order they
                // arrived.
                if ( _pendingBytes != null ) {
                    _pipe.Write(_pendingBytes.ToArray(), 0, _pendingBytes.Count);
                    _pendingBytes = null;
                }
                _pipe.Write(data, 0, data.Length);
            }
        } catch ( Exception ex ) {
            _logger.LogException(ex, "Error occurred. Write  sound bytes in to pipe.");
        }
    }

    public void Stop() {
        if ( !IsStarted ) {
            return;
        }
        IsStarted = false;

        try {
            try {
                FlushPendingBytes();
            } catch ( Exception ex ) {
                _logger.LogException(ex, "Error occurred. Write pending sound bytes in to pipe.");
            }
            // ffmpeg sees end of input only once the pipe is closed, so closing has to come before
            // WaitUntilExited.
            _pipe?.Close();
            _pipe?.Dispose();
            _ffmpegProcess?.WaitUntilExited();
            _ffmpegProcess?.Dispose();
        } catch ( Exception ex ) {
            _logger.LogException(ex, "Error occurred. Close audio pipe and wait ffmpeg task completion. ");
        }
    }

    private void FlushPendingBytes() {
        if ( _pendingBytes == null || _pipe == null ) {
            return;
        }
        if ( !_pipe.IsConnected ) {
            // Writing needs a connected pipe, so this waits for ffmpeg first.
            _pipe.WaitForConnection();
        }

        _pipe.Write(_pendingBytes.ToArray(), 0, _pendingBytes.Count);
        _pendingBytes = null;
    }

    private static string BuildArguments(int sampleRate, int channels, int bitRate, string pipeName, string outputPath) {
        var bitRateArgument = string.Format(" -b:a {0}", bitRate);

        // The input is headerless signed 16-bit little-endian PCM, so rate and channels are stated
        // explicitly; for example Start(48000, 2, 128000) gives -y -f s16le -ar 48000 -ac 2 -i
        // \\.\pipe\soundpipe<hex> -b:a 128000 "<path>".
        var inputArgument = string.Format(" -f s16le -ar {0} -ac {1} -i \\\\.\\pipe\\{2}", sampleRate, channels, pipeName);

        var outputArgument = " \"" + outputPath + "\"";

        // -y lets ffmpeg overwrite an existing file, and the quotes keep output paths with spaces
        // intact.
        return "-y" + inputArgument + bitRateArgument + outputArgument;
    }
}
