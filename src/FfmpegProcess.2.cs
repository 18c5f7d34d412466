/*
 * Launches ffmpeg with the given arguments and owns the started process until it is disposed. In
 * debug mode it adds trace logging and an FFREPORT log file named after logName; otherwise it
 * hides the console window. The process priority is raised according to the app type.
 */
using System;
using System.Diagnostics;
using Gardalor.Archiving.ArchiveExport;

class FfmpegProcess : IDisposable
{
    public const int ProcessWaitTimeoutMs = 2000;

    private bool _disposed;
    private readonly Process _process;

    private FfmpegProcess(string arguments, FFmpegAppType appType, string logName)
    {
        var debug = DiagnosticsFlags.IsFfmpegDebugEnabled;
        if (debug)
        {
            arguments += " -loglevel trace";
        }

        var sponfo = new ProcessStartInfo(FfmpegConfig.FfmpegExePath, arguments)
        {
            UseShellExecute = false,
            WorkingDirectory = AppEnvironment.ExecutableDirectory
        };

        if (!debug)
        {
            sponfo.CreateNoWindow = true;
        }

        if (debug)
        {
            // ffmpeg writes its report to logName followed by ".log".
            sponfo.EnvironmentVariables["FFREPORT"] = string.Format("file='{0}.log':level=56", logName);
        }

        _process = new Process { StartInfo = sponfo };
        _process.Start();

        // Priority is set after Start because it needs a running process; app types not listed
        // here throw.
        switch (appType)
        {
            case FFmpegAppType.StreamWrite:
            case FFmpegAppType.StreamMuxing:
                _process.PriorityClass = ProcessPriorityClass.High;
                break;

            case FFmpegAppType.FilesConcatenation:
                _process.PriorityClass = ProcessPriorityClass.RealTime;
                break;

            default:
                throw new ArgumentOutOfRangeException("ffmpegAppType", appType, null);
        }
    }

    public static FfmpegProcess Start(string arguments, FFmpegAppType appType, string logName)
    {
        return new FfmpegProcess(arguments, appType, logName);
    }

    public void WaitForExit2()
    {
        // Waits with no time limit.
        _process?.WaitForExit();
    }

    public void Dispose()
    {
        // Repeated calls dispose the process only once.
        if (_disposed) return;

        _disposed = true;
        _process?.Dispose();
    }
}
