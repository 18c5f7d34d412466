/*
 * Streams raw PCM audio to an ffmpeg process through a named pipe, and ffmpeg encodes it into a
 * file in the given folder. Open creates the pipe server, starts ffmpeg reading from it, and
 * blocks until ffmpeg connects. Write then pushes each chunk's bytes, buffering them while the
 * pipe is not connected. Close2 flushes that buffer, closes the pipe and waits for ffmpeg to exit.
 * The pipe name and the file name both embed the id's 32-digit form, so each id gets its own pipe
 * and file.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;

class AudioPipeWriter
{
    public readonly string AudioFilePath;
    /// <summary>
    /// Holds bytes received while the pipe was not connected; null when nothing is pending.
    /// </summary>
    private List<byte> _pendingBytes;
    private NamedPipeServerStream _pipe;
    private FfmpegProcess _ffmpegProcess;

    private readonly string _pipeName;
    private readonly IMcLogger _logger;
    private bool _isOpen;

    public AudioPipeWriter(string folder, string extension, Guid id)
    {
        _logger = ErrorLogger.GetLogger("ArchiveExportMp4");

        var audioFileName = string.Format("audio{0}.{1}", id.ToString("N"), extension);
        AudioFilePath = System.IO.Path.Combine(folder, audioFileName);
        _pipeName = string.Format("soundpipe{0}", id.ToString("N"));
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

    public void Open(int sampleRate, int channels, int bitRate)
    {
        // Calls made while the writer is already open do nothing.
        if (IsOpen) return;

        IsOpen = true;

        _pipe = new NamedPipeServerStream(
            _pipeName, PipeDirection.Out, -1, PipeTransmissionMode.Byte, 
            PipeOptions.WriteThrough | PipeOptions.Asynchronous);

        var command = BuildCommand(sampleRate, channels, bitRate, _pipeName, AudioFilePath);

        _ffmpegProcess = FfmpegProcess.Start(command,
            FFmpegAppType.StreamWrite,  AudioFilePath);

        // Blocks until ffmpeg opens the pipe as its input.
        _pipe.WaitForConnection();
    }

    public void Write(AudioChunk chunk)
    {
        if (!IsOpen)
        {
            return;
        }
        
        try
        {
            var buffer = chunk.RawBytes;

            if (!_pipe.IsConnected)
            {
                if (_pendingBytes == null)
                {
                    _pendingBytes = new List<byte>();
                }

                _pendingBytes.AddRange(buffer);

                return;
            }

            // Buffered bytes go out before the current chunk, so ffmpeg receives samples in the
            // order they arrived.
            if (_pendingBytes != null)
            {
                _pipe.Write(_pendingBytes.ToArray(), 0, _pendingBytes.Count);
                _pendingBytes = null;
            }

            _pipe.Write(buffer, 0, buffer.Length);
        }
        catch (Exception e)
        {
            _logger.LogException(e, "Error occurred. Write  sound bytes in to pipe.");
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
            try
            {
                FlushPendingBytes();
            }
            catch (Exception e)
            {
                _logger.LogException(e, "Error occurred. Write pending sound bytes in to pipe.");
            }

            // Closing the pipe ends ffmpeg's input, which ffmpeg needs before it can finish the
            // file and exit; waiting for the process first would block.
            _pipe?.Close();
            _pipe?.Dispose();

            _ffmpegProcess?.WaitForExit2();
            _ffmpegProcess?.Dispose();
        }
        catch (Exception e)
        {
            _logger.LogException(e, "Error occurred. Close audio pipe and wait ffmpeg task completion. ");
        }
    }

    private void FlushPendingBytes()
    {
        if (_pendingBytes == null || _pipe == null)
        {
            return;
        }

        if (!_pipe.IsConnected)
        {
            // Blocks until ffmpeg connects, so the pending bytes are not dropped.
            _pipe.WaitForConnection();
        }

        _pipe.Write(_pendingBytes.ToArray(), 0, _pendingBytes.Count);
        _pendingBytes = null;
    }

    private static string BuildCommand(int sampleRate, int channels, int bitRate, string pipeName, string outputPath)
    {
        var bitRateArg = string.Format(" -b:a {0}", bitRate);
        // ffmpeg reads signed 16-bit little-endian PCM at the given rate and channel count from
        // the pipe's Windows path.
        var inputArg = string.Format(" -f s16le -ar {0} -ac {1} -i \\\\.\\pipe\\{2}", sampleRate, channels, pipeName);
        var outputArg = string.Format(" \"{0}\"", outputPath);

        // With 48000, 2 and 128000 the result is -y -f s16le -ar 48000 -ac 2 -i \\.\pipe\<name>
        // -b:a 128000 "<path>", and -y lets ffmpeg overwrite an existing file.
        return string.Format("-y{0}{1}{2}", inputArg, bitRateArg, outputArg);
    }
}
