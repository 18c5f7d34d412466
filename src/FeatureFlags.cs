/// <summary>
/// Holds feature switches that are read as static fields rather than passed through services.
/// </summary>
internal static class FeatureFlags
{
    /// <summary>
    /// Static readonly with no initializer, so it stays false unless a static constructor elsewhere
    /// in the partial class sets it.
    /// </summary>
    public static readonly bool IsDevExpressThemeSupported;

    /// <summary>
    /// Trace-level FFmpeg output with a report file beside the output; off unless set.
    /// </summary>
    public static readonly bool IsDetailedLoggingEnabled;
}
