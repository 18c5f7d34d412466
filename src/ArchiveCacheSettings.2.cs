/*
 * Exposes archive caching settings as static read-only properties, each reading one field of a
 * parameter object taken once from the debug parameter instance.
 */
using Gardalor;

public static class ArchiveCacheSettings {
	/// <summary>
	/// Captured during static initialization, so every property below reads through this one stored
	/// value rather than asking DebugParams again.
	/// </summary>
	private static DebugArchiveCachingParams cachingParams = DebugParams.Instance
		.DebugArchiveCachingParams;

	public static bool ArchiveCacheEnabled => cachingParams.EnableArchiveCache;

	public static int MaxDistributorQueueSize => cachingParams.MaxDistributorQueueSize;

	public static int MaxDistributorQueueSizeAtHighSpeed =>
		cachingParams.MaxDistributorQueueSizeAtHighSpeed;

	public static int ArchiveMiddleSpeedReadFps => cachingParams.ArchiveMiddleSpeedReadFps;

	public static int ArchiveHighSpeedReadFps => cachingParams.ArchiveHighSpeedReadFps;

	public static int FlushCacheFramesCount => cachingParams.FlushCacheFramesCount;

	public static int RiseTimeOfDistributorQueueSizeToMaxMs => cachingParams.RiseTimeOfDistributorQueueSizeToMaxMs;
}
