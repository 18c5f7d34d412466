/*
 * Writes exported video, and audio when sound is started, through two separate pipe writers in the
 * output folder, then joins them into one file with an FFmpeg stream copy. The constructor creates
 * the folder if it is missing, picks "avi" or "mp4" by export type, and gives both writers and the
 * muxed file the same new GUID. Configure starts the video writer and SetLocks starts the audio
 * writer; frames then arrive through AddRawVideoFrame, WriteVideoBytes and AddAudioFrame. Finish
 * stops both writers, muxes if sound is on, and returns the path of the resulting file.
 */
using System;
using System.IO;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;

internal class Mp4ArchiveExporter
{
	/// <summary>
	/// Passed to the video writer and also gates NeedsFpsCorrection in Configure.
	/// </summary>
	private readonly bool _needSaveFpsStream;
	private readonly IMcLogger _mcLogger;
	/// <summary>
	/// Set at the start of Finish, so any later call returns a path without stopping or muxing
	/// again.
	/// </summary>
	private bool _closed;
	private readonly string _outputVideoFileName;
	private readonly AudioPipeWriter _audioExportation;
	private readonly VideoPipeWriter _videoExportation;

	private readonly IBytesMemoryManager _memoryManager;
	private readonly WatermarkInfo _watermarkInfo;

	public Mp4ArchiveExporter(string outputVideoFolderPath, ExportType exportType, bool needSaveFpsStream,
		WatermarkInfo watermarkInfo)
	{
		if (string.IsNullOrWhiteSpace(outputVideoFolderPath))
		{
			throw new ArgumentException("folderPathToOutput");
		}

		if (!Directory.Exists(outputVideoFolderPath))
		{
			Directory.CreateDirectory(outputVideoFolderPath);
		}

		var id = Guid.NewGuid();
		var container = exportType == ExportType.Avi ? "avi" : "mp4";
		_needSaveFpsStream = needSaveFpsStream;
		_watermarkInfo = watermarkInfo;

		// Format "N" gives 32 hex digits without hyphens, so the muxed file is that GUID plus
		// ".avi" or ".mp4".
		var fileName = id.ToString("N") + "." + container;
		_outputVideoFileName = Path.Combine(outputVideoFolderPath, fileName);

		_mcLogger = LogHost.GetLogger2("ArchiveExportMp4");

		_videoExportation = new VideoPipeWriter(outputVideoFolderPath, container, needSaveFpsStream, id);
		_audioExportation = new AudioPipeWriter(outputVideoFolderPath, container, id);

		_memoryManager = BytesMemoryManager.Create(16777216, 524288); //16M-512K
	}

	public FrameFormat Format => _videoExportation.OutputFormat;

	public bool IsSoundOn { get; set; }

	public bool NeedsFpsCorrection { get; set; }

	public void Configure(int width, int height, double fps, FrameFormat frameFormat,
		CompressionQuality compressionQuality, DateTime firstCaptureTimeBySource,
		TimeZoneInfo captureSourceTimeZone, bool isRecodingRequired = false)
	{
		// Example: with needSaveFpsStream true, an fps of 0.5 sets this to true, while an fps of
		// 25 sets it to false.
		NeedsFpsCorrection = _needSaveFpsStream && fps < 1;

		_videoExportation.Start(width, height, fps, frameFormat, compressionQuality,
			firstCaptureTimeBySource, captureSourceTimeZone, _watermarkInfo, isRecodingRequired);
	}

	public void SetLocks(int totalFrameCount, int framesCountPerSecond, int frameWithLocksStep)
	{
		// This is the only place IsSoundOn is set to true, so Finish muxes only after SetLocks;
		// otherwise it returns the video writer's own file.
		IsSoundOn = true;
		_audioExportation.Start(totalFrameCount, framesCountPerSecond, frameWithLocksStep);
	}

	public void AddAudioFrame(IAudioBuffer audioFrame)
	{
		_audioExportation.WriteSamples(audioFrame);
	}

	public void AddRawVideoFrame(FrameRef rawFrame)
	{
		// The raw bytes may sit at an offset inside a buffer obtained from the shared memory
		// manager, so offset and length are passed on with it.
		var dataWithOffset = rawFrame.FrameWrapper.GetRawDataForExternalSystems(_memoryManager);
		WriteVideoBytes(dataWithOffset.Buffer, dataWithOffset.Offset, dataWithOffset.Length);
	}

	public void WriteVideoBytes(byte[] frame, int offset, int length)
	{
		_videoExportation.WriteFrame(frame, offset, length);
	}

	public string Finish()
	{
		// A repeated call picks its path with the same rule as the first call, including a sound
		// flag cleared by an earlier failure.
		if (_closed)
		{
			if (!IsSoundOn)
			{
				return _videoExportation.VideoFilePath;
			}

			return _outputVideoFileName;
		}

		try
		{
			// Set before anything can throw, so a failed close is still treated as closed.
			_closed = true;

			if (_audioExportation.IsStarted)
			{
				_audioExportation.Stop();
			}

			if (_videoExportation.IsStarted)
			{
				_videoExportation.Stop();
			}

			if (IsSoundOn)
			{
				MuxingAudioAndVideoIntoMp4Container();
			}
		}
		catch (Exception ex)
		{
			// Errors are logged rather than thrown, and the video writer's file is then the result.
			_mcLogger.LogException(ex,
				"Error occurred. Close audio and video streams. Muxing audio and video in to mp4 container.");
			IsSoundOn = false;
		}

		if (!IsSoundOn)
		{
			return _videoExportation.VideoFilePath;
		}

		return _outputVideoFileName;
	}

	private void MuxingAudioAndVideoIntoMp4Container()
	{
		// Both streams are copied without re-encoding, and the paths are quoted so they may
		// contain spaces.
		var arguments = $"-i \"{_videoExportation.VideoFilePath}\"" +
		                $" -i \"{_audioExportation.AudioFilePath}\"" +
		                " -vcodec copy" +
		                " -acodec copy" +
		                $" \"{_outputVideoFileName}\"";

		// Blocks until FFmpeg exits; whether the muxed file was produced is not checked here.
		using (var fFmpegProcess = FFmpegProcess.Create(arguments, FFmpegAppType.StreamWrite, _outputVideoFileName))
		{
			fFmpegProcess.WaitUntilExited();
		}
	}
}
