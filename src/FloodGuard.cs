/*
 * Tracks bad requests per IP and flags an IP as blocked when it sends too many in a short window.
 * SetValue logs each bad request through a throttled logger and counts it. HasValue reports
 * whether the IP is blocked and lifts the block once the ban time has passed. Both share _ipTable
 * under _lock.
 */
using System;
using System.Collections.Generic;
using Gardalor;

public class FloodGuard : IValueStorage
{
	private class ClientEntry
	{
		public int Count;
		public int WindowStartTicks;
		public bool IsBlocked;
	}

	private const int FloodingCountLimit = 20;
	private const int CleanUpTimeBetweenRequests = 3000;
	private const int TimeForFloodingBan = 60000;
	private readonly object _lock = new object();
	private readonly Dictionary<string, ClientEntry> _ipTable = new Dictionary<string, ClientEntry>();
	private readonly ThrottledLogger _logger = new ThrottledLogger("AntiFlood", 120000, false);

	public void SetValue(string ip, string requestString)
	{
		_logger.LogInfoThrottled("Incorrect request from ip " + ip, "Reason: " + requestString, false);
		lock (_lock)
		{
			ClientEntry requestInfo;
			if (_ipTable.TryGetValue(ip, out requestInfo))
			{
				// Requests within 3000 ms of WindowStartTicks count toward the limit. For example,
				// the 21st such request makes Count 21 > 20 and sets IsBlocked.
				if (Environment.TickCount - requestInfo.WindowStartTicks < CleanUpTimeBetweenRequests)
				{
					requestInfo.Count++;
					if (requestInfo.Count > FloodingCountLimit)
					{
						requestInfo.IsBlocked = true;
						return;
					}
				}
				else
				{
					requestInfo.Count = 1;
					requestInfo.WindowStartTicks = Environment.TickCount;
				}
			}
			else
			{
				requestInfo = new ClientEntry
				{
					Count = 1,
					WindowStartTicks = Environment.TickCount
				};
				_ipTable.Add(ip, requestInfo);
			}
		}
	}

	public bool HasValue(string ip)
	{
		lock (_lock)
		{
			ClientEntry requestInfo;
			if (_ipTable.TryGetValue(ip, out requestInfo))
			{
				// The ban time is measured from WindowStartTicks.
				if (requestInfo.IsBlocked && DateTimeExtensions2.IsTickTimeOver(requestInfo.WindowStartTicks, TimeForFloodingBan))
				{
					requestInfo.IsBlocked = false;
				}
				return requestInfo.IsBlocked;
			}
			return false;
		}
	}
}
