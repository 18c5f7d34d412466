/*
 * Reports whether archive storage was updated within the last 300 seconds. It queries the archive
 * service only when the tick interval has passed and keeps the result in static fields shared by
 * every caller.
 */
using System;
using Gardalor;

internal class CheckThrottle
{
	private const int RecheckIntervalMs = 1500;
	private const int FirstCheckIntervalMs = 1000;

	private static readonly object _locker = new object();
	private static volatile int _lastCheckTick;
	private static DateTime? _lastStorageTime;

	public static bool IsRecentlyChecked()
	{
		try
		{
			// The interval is 1000 ms until a storage time has been stored and 1500 ms after that.
			// The tick is saved before the query, so a failing query waits a full interval too.
			if (!_lastStorageTime.HasValue && DateTimeExtensions2.IsTickTimeOver(_lastCheckTick, FirstCheckIntervalMs)
				|| _lastStorageTime.HasValue && DateTimeExtensions2.IsTickTimeOver(_lastCheckTick, RecheckIntervalMs))
			{
				_lastCheckTick = Environment.TickCount;
				var queryService = VideoServerFacade.GetArchiveQueryService();
				if (queryService != null)
				{
					var storageTime = queryService.GetStorageInfo().GetLastUpdateTime();
					lock (_locker)
					{
						_lastStorageTime = storageTime;
					}
				}
			}
		}
		catch (Exception exc)
		{
			LogHost.LogException(exc, "grefeiefo");
		}

		DateTime? lastTime;
		lock (_locker)
		{
			lastTime = _lastStorageTime;
		}

		// With no stored time the answer is false.
		return lastTime.HasValue && DateTime.UtcNow - lastTime.Value < TimeSpan.FromSeconds(300);
	}
}
