/*
 * Launches one ffmpeg process with a given command line and lets the caller wait for it and
 * dispose it. The constructor starts the process at once and then raises its priority according to
 * the kind of job, so Create returns a process that is already running. The pipe writers call
 * WaitUntilExited and then Dispose once their input pipe is closed.
 */
using System;
using System.Diagnostics;
using Gardalor.Archiving.ArchiveExport;

internal class FFmpegProcess : IDisposable {
    public const int ProcessWaitTimeout = 2000;

    private bool _disposed;

    private readonly Process _process;

    private FFmpegProcess(string arguments, FFmpegAppType appType, string outputPath) {
        var isDetailedLogging = FeatureFlags.IsDetailedLoggingEnabled;

        // With detailed logging on, ffmpeg logs at trace level and keeps its console window
        // visible. FFREPORT also makes it write a report file named <outputPath>.log.
        if ( isDetailedLogging ) {
            arguments += " -loglevel trace";
        }

        // The working directory is the executable's folder, so relative paths in the arguments,
        // such as the drawtext font, resolve from there.
        var startInfo = new ProcessStartInfo(FfmpegConfig.FfmpegExePath, arguments) {UseShellExecute = false, WorkingDirectory = AppEnvironment.ExecutableDirectory};
        if ( !isDetailedLogging ) {
            startInfo.CreateNoWindow = true;
        }

        if ( isDetailedLogging ) {
            startInfo.EnvironmentVariables["FFREPORT"] = "file='" + outputPath + ".log':level=56";
        }
        _process = new Process {StartInfo = startInfo};
        _process.Start();

        // A priority can only be set on a running process, so this has to follow Start.
        switch ( appType ) {
            case FFmpegAppType.StreamWrite:
            case FFmpegAppType.VideoEncoding:
                _process.PriorityClass = ProcessPriorityClass.High;
                break;
            case FFmpegAppType.FilesConcatenation:
                _process.PriorityClass = ProcessPriorityClass.RealTime;
                break;
            default:
                throw new ArgumentOutOfRangeException("ffmpegAppType", appType, null);
        }
    }

    public static FFmpegProcess Create(string arguments, FFmpegAppType appType, string outputPath) {
        return new FFmpegProcess(arguments, appType, outputPath);
    }

    public void WaitUntilExited() {
        _process?.WaitForExit();
    }

    public void Dispose() {
        // Repeated Dispose calls release the Process only once.
        if ( _disposed ) {
            return;
        }
        _disposed = true;

        _process?.Dispose();
    }
}
