/*
 * Runs a below-normal-priority background thread that samples about once a second and publishes
 * the results through CurrentSample and CurrentLoad. Each pass reads this process's CPU, memory
 * and thread count, the machine's total CPU, and values from the platform info. The samplers are
 * built inside an outer retry loop. After an exception they are discarded and rebuilt after a
 * one-second pause, and otherwise the inner loop reuses them until cancellation. Dispose only
 * requests cancellation, so the thread stops after its current sleep.
 */
using System;
using System.Management;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using CommonTools;


public class PerformanceProvider: IDisposable, IPerformanceMonitor
{
	private PerformanceSample _performanceData;
	private SystemLoadSample _performanceServerInfo;
	private volatile CancellationTokenSource _cancellationTokenSource;
	private readonly IHasTimeSpan _platformInfo;

	public PerformanceSample CurrentSample
	{
		get => _performanceData;

		private set => _performanceData = value;
	}

	public SystemLoadSample CurrentLoad
	{
		get => _performanceServerInfo;

		private set => _performanceServerInfo = value;
	}

	public PerformanceProvider(IHasTimeSpan platformInfo)
	{
		_platformInfo = platformInfo;
		_cancellationTokenSource = new CancellationTokenSource();

		// With counters disabled no thread starts, and both properties keep their default all-zero
		// values.
		if (DebugParams.Instance.DebugServerParams.DisablePerformanceCounters)
			return;

		new Thread(ThreadFunction) {IsBackground = true, Name = "PerformanceProvider Thread", Priority = ThreadPriority.BelowNormal}.Start();
	}

	public void Dispose()
	{
		_cancellationTokenSource.Cancel();
	}

	private void ThreadFunction()
	{
		int errorsCount = 0;

		while (!_cancellationTokenSource.IsCancellationRequested)
		{
			try
			{
				//да, объект создается каждый раз по новой, так как по другому - иногда - начинает оно врать
				using (var wmiCpuCounter = new PerformanceCounterCpuSampler())
				{
					using (var processPerformanceCounter = new ProcessCpuSampler())
					{
						// Gives both samplers a short interval before their first reading, so the
						// first deltas are not taken over near-zero time.
						Thread.Sleep(100);
						while (!_cancellationTokenSource.IsCancellationRequested)
						{
							var processPerformanceData = processPerformanceCounter.Sample();

							double totalCpuCounter = wmiCpuCounter.GetCpuUsage();

							var platformPerformanceCounter = _platformInfo.GetTimeSpan();
							var performanceServerInfo = new SystemLoadSample(totalCpuCounter, platformPerformanceCounter.StartTicks, platformPerformanceCounter.TotalPhysicalSpace);

							CurrentSample = processPerformanceData;
							CurrentLoad = performanceServerInfo;

							Thread.Sleep(1000);
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				break;
			}
			catch (Exception ex)
			{
				errorsCount++;
				// Only the 1st, 181st, 361st and later such failures are logged, so with the
				// one-second pause a persistent fault is reported about every three minutes.
				if (errorsCount % 180 == 1)
				{
					LogHost.LogException(ex, $"Ошибка при получении общей загрузки ЦП ({errorsCount})");
				}

				Thread.Sleep(1000);
			}
		}
	}
}
