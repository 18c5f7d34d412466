/*
 * Starts ffmpeg.exe with the given arguments and wraps the running process. In trace mode it adds
 * trace-level logging, keeps the console window and sets FFREPORT so ffmpeg writes a report to the
 * output path plus ".log". The process priority is raised after start according to the job type.
 * WaitForExit blocks without a timeout, and Dispose releases the process handle once.
 */
using System;
using System.Diagnostics;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;

internal class FfmpegProcess : IDisposable
{
	public const int ExitTimeoutMs = 2000;

	private readonly Process _process;

	private bool _disposed;

	private FfmpegProcess(string arguments, FFmpegAppType ffmpegAppType, string outputPath)
	{
		bool isTraceMode = FfmpegConfig.TraceLogging;
		if (isTraceMode)
		{
			arguments += " -loglevel trace";
		}
		ProcessStartInfo startInfo = new ProcessStartInfo(FfmpegConfig.FfmpegExePath, arguments)
		{
			UseShellExecute = false,
			WorkingDirectory = AppEnvironment.ExecutableDirectory
		};
		if (!isTraceMode)
		{
			startInfo.CreateNoWindow = true;
		}
		if (isTraceMode)
		{
			startInfo.EnvironmentVariables["FFREPORT"] = string.Format("file='{0}.log':level=56", outputPath);
		}
		_process = new Process
		{
			StartInfo = startInfo
		};
		_process.Start();
		switch (ffmpegAppType)
		{
		case FFmpegAppType.StreamWrite:
		case FFmpegAppType.StreamMuxing:
			_process.PriorityClass = ProcessPriorityClass.High;
			break;
		case FFmpegAppType.FilesConcatenation:
			// File concatenation gets RealTime priority, while both stream job types get High.
			_process.PriorityClass = ProcessPriorityClass.RealTime;
			break;
		default:
			throw new ArgumentOutOfRangeException("ffmpegAppType", ffmpegAppType, null);
		}
	}

	public static FfmpegProcess Start(string arguments, FFmpegAppType ffmpegAppType, string outputPath)
	{
		return new FfmpegProcess(arguments, ffmpegAppType, outputPath);
	}

	public void WaitForExit()
	{
		_process?.WaitForExit();
	}

	public void Dispose()
	{
		if (_disposed)
		{
			return;
		}
		_disposed = true;
		_process?.Dispose();
	}
}
