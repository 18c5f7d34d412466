/// <summary>
/// Holds the flag that switches ffmpeg launches to trace-level logging.
/// </summary>
static class DiagnosticsFlags
{
    public static readonly bool IsFfmpegDebugEnabled;

    static DiagnosticsFlags()
    {
    }
}
