/// <summary>
/// Compile-time constants for enablement, buffer size, worker and thread counts, retry limit, scale
/// factor and timings in milliseconds. Because they are const, their values are copied into calling
/// code when it is compiled.
/// </summary>
public static class Defaults
{
    public const bool DefaultEnabled = true;

    public const int DefaultBufferSize = 128;
    public const int DefaultWorkerCount = 1;

    public const int DefaultRetryLimit = 25;

    public const int DefaultThreadCount = 4;
    public const int DefaultTimeoutMs = 10000;

    public const int DefaultPollIntervalMs = 3000;

    public const double DefaultScaleFactor = 5.0;
    public const int DefaultDelayMs = 1000;
    public const int DefaultRetryDelayMs = 3*1000;
}
