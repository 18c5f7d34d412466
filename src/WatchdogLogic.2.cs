/*
 * Runs a background thread that keeps feeding server health to an IRegisterWriter. Initialize must
 * be called once first, and it starts the thread only when enabled. The public setters change
 * shared state under _sync and signal _event to wake the loop early. Every pass resets the restart
 * timer. While the server is Working, each pass also reports OK or an archive error. Load figures
 * go out every 30 s and the system time every 5 minutes. The Shutdowning state ends the loop.
 */
using System;
using System.Threading;
using Gardalor.Nvr.Watchdog;
using Gardalor.Util;

/// <summary>
/// Логика работы с экземпляром модуля Watchdog
/// </summary>
	public static class WatchdogLogic
	{
		private static bool _enabled;

		private static bool _started;

		private static ServerState _currentServerState;

		private static readonly object _sync = new object();

		private static readonly System.Threading.ManualResetEvent _event = new System.Threading.ManualResetEvent(false);

		private static IRegisterWriter _writer;

		private static System.DateTime _lastArchieWritingTime = System.DateTime.MinValue;

		public static void Initialize(bool enable, IRegisterWriter writer)
		{
			lock (_sync)
			{
				// A second call throws, so the thread is started at most once.
				if (_started)
				{
					throw new Gardalor.Nvr.Watchdog.WatchdogInternalException("Watchdog logic already initialized");
				}
				_enabled = enable;
				_started = true;
				_writer = writer;
				if (_enabled)
				{
					new System.Threading.Thread(new System.Threading.ThreadStart(Process), AppHelpers.ThreadStackSize) { IsBackground = true, Name = "Watchdog logic" }.Start();
				}
			}
		}

		public static void SetWorkingState()
		{
			lock (_sync)
			{
				if (!_enabled || !_started)
				{
					return;
				}
				_currentServerState = ServerState.Working;
				_event.Set();
			}
		}

		public static void ReportArchiveWriteTime(System.DateTime time)
		{
			lock (_sync)
			{
				if (!_enabled || !_started)
				{
					return;
				}
				_lastArchieWritingTime = time;
				_event.Set();
			}
		}

		public static void RequestShutdown()
		{
			lock (_sync)
			{
				if (!_enabled || !_started)
				{
					return;
				}
				_currentServerState = ServerState.Shutdowning;
				_event.Set();
			}
		}

		private static void Process()
		{
			try
			{
				_currentServerState = ServerState.Starting;
				_event.Reset();
				int tick_0 = 0;
				int tick_1 = 0;
				// Set after the first Working pass, so the grant-all register is written only once
				// per thread.
				bool bool_0 = false;
				while (true)
				{
					lock (_sync)
					{
						if (_currentServerState == ServerState.Working)
						{
							if (!bool_0)
							{
								_writer.WriteToGrantAllRegister();
								bool_0 = true;
							}
							if (IsUpdateTimeCorrect(_lastArchieWritingTime))
							{
								_writer.WriteAboutOk();
							}
							else
							{
								_writer.WriteAboutArchiveWritingError();
							}
						}
						// Shutdown breaks out before the restart-timer write, so the timer stops
						// being refreshed.
						if (_currentServerState == ServerState.Shutdowning)
						{
							break;
						}
						_writer.WriteToRestartTimer(0);
						if (AppHelpers.RefreshTickTimer(ref tick_0, 30000.0))
						{
							UpdateProcessor();
						}
						if (AppHelpers.RefreshTickTimer(ref tick_1, 300000.0))
						{
							UpdateTime();
						}
					}
					// The wait lasts at most 2 s. A Set from any setter ends it early.
					_event.Reset();
					_event.WaitOne(2000);
				}
			}
			catch (System.Exception exception_)
			{
				LogHost.LogException(exception_, "Watchdog logic thread");
			}
		}

		private static void UpdateTime()
		{
			_writer.WriteCurrentSystemTime(System.DateTime.Now);
		}

		private static void UpdateProcessor()
		{
			// Any reading that cannot be obtained is written as 0.
			if (!PerfomanceCountersHelper.TryGetCpuUsage(out int cpuUsage))
			{
				cpuUsage = 0;
			}
			if (!PerfomanceCountersHelper.TryGetMemoryUsage(out int memoryUsage))
			{
				memoryUsage = 0;
			}
			if (!PerfomanceCountersHelper.TryGetCpuTemperature(out int cpuTemperature))
			{
				cpuTemperature = 0;
			}
			_writer.WriteProcessorUsage(cpuUsage);
			_writer.WriteMemoryUsage(memoryUsage);
			_writer.WriteProcessorTemperature(cpuTemperature);
		}

		private static bool IsUpdateTimeCorrect(System.DateTime time)
		{
			// MinValue means no archive write has been reported yet, and that case counts as
			// correct.
			if (time != System.DateTime.MinValue)
			{
				// The time is measured against UtcNow. For example, a write reported 12 s ago
				// gives an archive error, while one 10 s ago gives OK.
				return (System.DateTime.UtcNow - time).TotalSeconds <= 10.0;
			}
			return true;
		}
	}
