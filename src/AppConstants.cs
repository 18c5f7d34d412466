/// <summary>
/// Holds compile-time constants; values ending in Ms are milliseconds and RefreshIntervalSeconds is
/// seconds. Const values are embedded in callers at build time, so changing one means rebuilding
/// them.
/// </summary>
public static class AppConstants
{
	public const bool IsSecureMode = true;

	public const int MaxBufferSize = 128;

	public const int MinThreadCount = 1;

	public const int FramesPerSecondLimit = 25;

	public const int MaxConcurrentStreams = 4;

	public const int ConnectionTimeoutMs = 10000;

	public const int RetryDelayMs = 3000; //Задержка между попытками базового распределения ресурсов

	public const double RefreshIntervalSeconds = 5;

	public const int PollIntervalMs = 1000;

	public const int ShutdownTimeoutMs = 3000;
}
