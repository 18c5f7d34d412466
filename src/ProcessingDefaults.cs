/// <summary>
/// Константы
/// </summary>
public static class ProcessingDefaults
{
    /// <summary>
    /// Every member is const, so other assemblies embed these values at compile time and keep the
    /// old ones until they are rebuilt.
    /// </summary>
    public const bool IsDiagnosticsEnabled = true;

    public const int DefaultBufferSize = 128;

    public const int MinimumWorkerCount = 1;

    public const int MaxRetryCount = 25;

    public const int ThreadPoolSize = 4;

    public const int ConnectionTimeoutMs = 10000;

    public const int DefaultDelayMs = 3000;

    /// <summary>
    /// This is the only double constant; the rest are int or bool.
    /// </summary>
    public const double DefaultIntervalSeconds = 5;

    public const int PollingIntervalMs = 1000;

    public const int ReconnectDelayMs = 3000;
}
