/*
 * Exposes the archive cache tuning values as static read-only properties. Each getter forwards to
 * one debug parameters object, and nothing here sets any value.
 */
using Gardalor;

#pragma warning disable 1591   // Скрывает предупреждения библиотеки "отсутствие XML-комментариев для видимых внешне типов и их элементов"
public static class ArchiveCacheSettings
{
	/// <summary>
	/// Read once, when the class is first initialized. Every later getter call reads its property
	/// through this same reference.
	/// </summary>
	private static DebugArchiveCachingParams _params = DebugParams.Instance.DebugArchiveCachingParams;

	public static bool EnableArchiveCache
	{
		get { return _params.EnableArchiveCache; }
	}

	public static int MaxDistributorQueueSize
	{
		get { return _params.MaxDistributorQueueSize; }
	}

	public static int MaxDistributorQueueSizeAtHighSpeed
	{
		get { return _params.MaxDistributorQueueSizeAtHighSpeed; }
	}

	public static int ArchiveMiddleSpeedReadFps
	{
		get { return _params.ArchiveMiddleSpeedReadFps; }
	}

	public static int ArchiveHighSpeedReadFps
	{
		get { return _params.ArchiveHighSpeedReadFps; }
	}

	public static int FlushCacheFramesCount
	{
		get { return _params.FlushCacheFramesCount; }
	}

	public static int RiseTimeOfDistributorQueueSizeToMaxMs
	{
		get { return _params.RiseTimeOfDistributorQueueSizeToMaxMs; }
	}
}
