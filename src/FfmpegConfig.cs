/*
 * Holds the ffmpeg executable location and the trace-logging switch used when starting ffmpeg.
 */
using System.IO;

internal static class FfmpegConfig
{
	public static readonly string FfmpegExePath = Path.Combine(AppEnvironment.ExecutableDirectory, "ffmpeg", "bin", "ffmpeg.exe");

	public static readonly bool TraceLogging;
}
