/// <summary>
/// Holds tracker constants: a buffer size of 128, 25 fps, 4 retries, timeouts of 10000 and 3000 ms,
/// a reconnect delay of 3000 ms, a polling interval of 1000 ms and a 5-second threshold. Const
/// values are copied into every compiled caller, so changing one here requires rebuilding the
/// assemblies that use it.
/// </summary>
public static class TrackerDefaults
{
    public const bool IsDebugEnabled = true;
    public const int MaxBufferSize = 128;
    public const int MinChannelCount = 1;
    public const int DefaultFps = 25;
    public const int MaxRetries = 4;
    public const int TimeoutMs = 10000;
    public const int ReconnectDelayMs = 3000;
    public const double ThresholdSeconds = 5d;
    public const int PollIntervalMs = 1000;
    public const int CommandTimeoutMs = 3000;
}
