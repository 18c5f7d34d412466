using System;
using System.Threading;
using Gardalor.Nvr.Watchdog;

/// <summary>
/// One background thread drives _Loop; shared state is guarded by _sync, and _Reset wakes the
/// thread early.
/// </summary>
public static class WatchdogLogic
{
	/// <summary>
	/// Инициализация WatchdogManager и запуск отдельного потока для логики завхдога
	/// </summary>
	/// <param name="isEnabled">true - запуск внутренней логики watchdog-а
	/// false - внутренняя логика watchdog-а не запускается</param>
	/// <param name="loop">логика - специфичная операция</param>
	/// <exception cref="WatchdogInternalException"> выбрасывается, если эта функция вызывается второй раз</exception>
	public static void InitializeWatchdog(bool isEnabled, IPlaybackControl loop)
	{
		lock (_sync)
		{
			// A second call throws even when the first one passed isEnabled as false.
			if (_IsInitialized)
			{
				throw new WatchdogInternalException("Watchdog logic already initialized");
			}

			_IsEnabled = isEnabled;
			_IsInitialized = true;
			_Loop = loop;

			if (_IsEnabled)
			{
				Gardalor.Util.ThreadUtils.StartThread(ThreadLoopBody, "Watchdog logic");
			}
		}
	}

	/// <summary>
	/// Информирует клиента, что сервер запущен и работает
	/// </summary>
	public static void MarkWorking()
	{
		lock (_sync)
		{
			// Calls before initialization, or while disabled, are ignored.
			if (!_IsEnabled || !_IsInitialized)
				return;
			

			_ServerState = ServerState.Working;
			// Wakes the thread instead of leaving it to the 2-second timeout.
			_Reset.Set();
		}
	}

	/// <summary>
	/// Информирует клиента, что сервер еще жив
	/// </summary>
	public static void UpdateLastHeartbeat(DateTime now)
	{
		lock (_sync)
		{
			if (!_IsEnabled || !_IsInitialized)
				return;
			
			
			// This value is compared against DateTime.UtcNow, so now must be a UTC time.
			_LastAliveTime = now;

			_Reset.Set();
		}
	}

	/// <summary>
	/// Информирует клиента, что сервер корректно завершается
	/// </summary>
	public static void MarkShutdowning()
	{
		lock (_sync)
		{
			if (!_IsEnabled || !_IsInitialized)
				return;

			_ServerState = ServerState.Shutdowning;
			_Reset.Set();
		}
	}

	private static void ThreadLoopBody()
	{
		try
		{
			_ServerState = ServerState.Starting;
			_Reset.Reset();
			
			var lastPCSendedTick = 0;
			var lastGPUSendedTick = 0;
			var isPowerUpFired = false;
			while (true)
			{
				// _Loop calls run under _sync, so the Mark and heartbeat calls block until they
				// return.
				lock (_sync)
				{
					//Если состояние сервера - Working, то проверуем "пинговывался" ли недавно сервер.
					//Если не "пинговывался" и не "закрывается" - вызываем операцию восстановления.
					if (_ServerState == ServerState.Working)
					{
						// Stop runs once, on the first pass that sees Working.
						if (!isPowerUpFired)
						{
							_Loop.Stop();
							isPowerUpFired = true;
						}

						// A ping is overdue when no heartbeat has been recorded yet or the last
						// one is more than 10 seconds old.
						if (ServerLastPingIsOverdue(_LastAliveTime))
						{
							_Loop.StepForward();
						}
						else
						{
							_Loop.OnServerShutdown();
						}
					}

					//если сервер переходит в состояние "закрывание", то: 
					if (_ServerState == ServerState.Shutdowning)
					{
						//закрываем логику
						break;
					}
					_Loop.SetSpeed(0);

					//обновляем счетчики процессора
					if (TimeoutChecker.HasInterval(ref lastPCSendedTick, 30 * 1000))
					{
						ReceiveAndSetCPUHardwareInfos();
					}

					if (TimeoutChecker.HasInterval(ref lastGPUSendedTick, 5 * 60 * 1000))
					{
						SendCPUHardwarePowerStatistic();
					}
				}

				_Reset.Reset();
				// Waits at most 2000 ms per pass; a Set from the Mark or heartbeat calls ends the
				// wait early.
				_Reset.WaitOne(2000);
			}
		}
		catch (Exception exc)
		{
			// Any exception ends the thread after it is logged, and nothing here restarts it.
			ErrorLogger.LogHandledExceptionEx(exc, "Watchdog logic thread");
		}
	}

	private static void SendCPUHardwarePowerStatistic()
	{
		_Loop.SeekToTime(DateTime.Now);
	}

	private static void ReceiveAndSetCPUHardwareInfos()
	{
		if (!PerformanceCountersHelper.TryGetCpuUsage(out int cpuUsage)) cpuUsage = 0;
		if (!PerformanceCountersHelper.TryGetMemoryUsage(out int memoryUsage)) memoryUsage = 0;
		if (!PerformanceCountersHelper.TryGetCpuCount(out int cpuCount)) cpuCount = 0;

		_Loop.JumpToFrame(cpuUsage);
		_Loop.SeekBySeconds(memoryUsage);
		_Loop.SetVolume(cpuCount);
	}

	private static bool ServerLastPingIsOverdue(DateTime time)
	{
		return (time == DateTime.MinValue) || (DateTime.UtcNow - time).TotalSeconds > 10;
	}

	private static readonly object _sync = new object();
	private static bool _IsEnabled;
	private static bool _IsInitialized;
	private static ServerState _ServerState;
	private static DateTime _LastAliveTime = DateTime.MinValue;
	private static readonly ManualResetEvent _Reset = new ManualResetEvent(false);

	private static IPlaybackControl _Loop;
}
