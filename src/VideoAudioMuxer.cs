/*
 * Writes exported video, and optionally audio, into separate pipe files that share one generated
 * GUID name, then joins them with FFmpeg into a single avi or mp4 file. WriteVideoFrame starts the
 * video pipe, and ConfigureAudio opens the audio pipe and marks audio as needed. Frames go through
 * the pipes, and FinalizeOutput closes both and muxes only when audio was configured.
 */
using System;
using System.IO;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;

class VideoAudioMuxer
{
    private readonly bool _needToCorrectFps;

    #region Muxing state
	private bool _isTemporalFileMuxed;
	private readonly string _finalFilePath;

    private readonly FfmpegVideoPipe _videoMuxer;
    private readonly AudioPipeWriter _audioMuxer;
    private readonly IBytesMemoryManager _bytesMemoryManager;
    private readonly ExportNotifier _syncUtilities;
    private readonly IMcLogger _logger;
    #endregion

    private bool _needToAddAudio;
	private bool _needToCorrectSpeed;

	public VideoAudioMuxer(string fileFolderPath, ExportType exportTy, bool correctFps, ExportNotifier syncUtilities)
    {
        if (string.IsNullOrWhiteSpace(fileFolderPath))
        {
            throw new ArgumentException("folderPathToOutput");
        }

        if (!Directory.Exists(fileFolderPath))
        {
            Directory.CreateDirectory(fileFolderPath);
        }
        
        var fileGuid = Guid.NewGuid();
        // Any export type other than Avi produces an mp4 container.
        var extension = exportTy == ExportType.Avi ? "avi" : "mp4";
        _needToCorrectFps = correctFps;
        _syncUtilities = syncUtilities;

		var fileName = string.Format("{0}.{1}", fileGuid.ToString(@"N"), extension);
		_finalFilePath = Path.Combine(fileFolderPath, fileName);
        _logger = ErrorLogger.CreateLogger(String.Format("ArchiveExportMp4"));
		_videoMuxer = new FfmpegVideoPipe(fileFolderPath, extension, correctFps, fileGuid);
		_audioMuxer = new AudioPipeWriter(fileFolderPath, extension, fileGuid);
        _bytesMemoryManager = MemoryManagerCreator.CreateManager(0x1000000, 0x80000);
    }

	public FrameFormat VideoFormat
    {
        get { return _videoMuxer.ResultFormat; }
    }

	public bool HasAudio {
		get { return _needToAddAudio; }
		set { _needToAddAudio = value; }
	}

	public bool IsFrameDropEnabled {
		get { return _needToCorrectSpeed; }
		set { _needToCorrectSpeed = value; }
	}

    public void WriteVideoFrame(int streamWidth, int streamHeight, double expectedFps, FrameFormat videoFormat, CompressionQuality quality, DateTime firstFrameStampVideoWindow)
    {
        // Speed correction is on only for non-MJPEG video with fps correction requested and an
        // expected rate under 1, such as 0.5 fps; this call overwrites anything set through
        // IsFrameDropEnabled.
        _needToCorrectSpeed = videoFormat != FrameFormat.Mjpeg && _needToCorrectFps && expectedFps < 1;

        _videoMuxer.Start(streamWidth, streamHeight, expectedFps, videoFormat, quality, firstFrameStampVideoWindow, _syncUtilities);
    }

    public void ConfigureAudio(int audioCompressionType, int sampleRate, int channelCount)
    {
		_needToAddAudio = true;
        _audioMuxer.Open(audioCompressionType, sampleRate, channelCount);
    }
	public void WriteAudio(AudioChunk audioFrame)
    {
        _audioMuxer.Write(audioFrame);
    }

    public void AddRawVideoFrame(FrameRef rawFrame)
    {
        // The frame's raw bytes are obtained through this object's memory manager and written as
        // one block.
        var data = rawFrame.FrameWrapper.GetRawDataForExternalSystems(_bytesMemoryManager);
        WriteVideoBytes(data.Buffer, data.Offset, data.Length);
    }

    public void WriteVideoBytes(byte[] frameData, int offset, int length)
    {
        _videoMuxer.WriteVideoBytes(frameData, offset, length);
    }

	public string FinalizeOutput()
	{
		// A repeated call returns the same path without closing the pipes or muxing again.
		if (_isTemporalFileMuxed)
        {
            return _needToAddAudio? _finalFilePath : _videoMuxer.FilePath;
        }
		
		try	{
			// The flag is set before any step that can throw, so a failed finalization is not
			// retried on the next call.
			_isTemporalFileMuxed = true;
			if (_audioMuxer.IsOpen) {
				_audioMuxer.Close2();
			}
			if (_videoMuxer.IsStarted) {
				_videoMuxer.Stop();
			}

		    if (_needToAddAudio)
		    {
		        _MuxVideoAndAudio();
		    }
		}
		catch (Exception ex)
		{
            _logger.LogException(ex, "Error occurred. Close audio and video streams. Muxing audio and video in to mp4 container.");
            // Clearing the flag makes the method return the video-only pipe file after a failure.
            _needToAddAudio = false;
		}

	    return _needToAddAudio ? _finalFilePath : _videoMuxer.FilePath;
    }

	private void _MuxVideoAndAudio() {
	    var arguments = _CreateCommandLineForMuxer(_videoMuxer.FilePath, _audioMuxer.AudioFilePath, _finalFilePath);

	    using (var process = FfmpegProcess.Start(arguments, FFmpegAppType.StreamWrite, _finalFilePath))
	    {
	        process.WaitForExit2();
	    }
	}

	private static string _CreateCommandLineForMuxer(string videoStreamPath, string audioStreamPath, string resultFileName)
    {
        // Produces -i "video" -i "audio" -vcodec copy -acodec copy "result", so both streams are
        // copied into the container without re-encoding.
        return string.Concat(string.Concat(string.Concat(
            string.Format(@"-i """ + @"{0}" + @"""", videoStreamPath)
            + string.Format(@" -i """ + @"{0}" + @"""", audioStreamPath),
            @" -vcodec copy"),
            @" -acodec copy"),
            string.Format(@" """ + @"{0}" + @"""", resultFileName));

    }
}
