/// <summary>
/// Compile-time limits and timings. Because const values are inlined into callers at build time,
/// changing them requires rebuilding dependent code. Timeouts are in milliseconds, for example 10 *
/// 1000 = 10000 ms, except ReconnectDelaySeconds.
/// </summary>
public static class LimitConstants
{
    public const bool FeatureEnabled = true;

    public const int DefaultBufferSize = 128;
    public const int MinInstances = 1;
    public const int MaxRetryCount = 25;
    public const int ThreadCount = 4;

    public const int ConnectionTimeoutMs = 10 * 1000;
    public const int PollIntervalMs = 3 * 1000;
    public const double ReconnectDelaySeconds = 5.0;
    public const int RetryDelayMs = 1000;
    public const int ResponseTimeoutMs = 3 * 1000;
}
