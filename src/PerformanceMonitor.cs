/*
 * Polls performance data on a background thread about once per second and publishes the latest
 * process sample and machine CPU snapshot through Info and LastCpuUsage. The constructor starts
 * the thread unless debug parameters disable performance counters. Dispose only signals
 * cancellation, and the loop stops at its next check. After any exception, the samplers are
 * rebuilt and logging is throttled. An extension method maps a sample onto a server info record.
 */
using System;
using System.Threading;

using Gardalor;
using Gardalor.ClientServer;

using log4net;

/// <summary>
/// Считывает данные производительности в режиме реального времени.
/// </summary>
public class PerformanceMonitor : IDisposable, ConfigSource
{
	private PerformanceSample _info;

	private CpuUsageSnapshot _lastCpuUsage;

	private volatile CancellationTokenSource _cancellationTokenSource;

	private readonly IInfoProvider _infoProvider;

	public PerformanceSample Info
	{
		get => this._info;
		private set => this._info = value;
	}

	public CpuUsageSnapshot LastCpuUsage
	{
		get => this._lastCpuUsage;
		private set => this._lastCpuUsage = value;
	}

	public PerformanceMonitor(IInfoProvider infoProvider)
	{
		this._infoProvider = infoProvider;
		this._cancellationTokenSource = new CancellationTokenSource();

		if (DebugParams.Instance.DebugServerParams.DisablePerformanceCounters)
		{
			return;
		}

		// As a background thread, it does not keep the process alive if Dispose is never called.
		new Thread(this.ComputePerformanceInfo)
		{
			IsBackground = true,
			Name = "PerformanceProvider Thread",
			Priority = ThreadPriority.BelowNormal
		}.Start();
	}

	public void Dispose()
	{
		this._cancellationTokenSource.Cancel();
	}

	private void ComputePerformanceInfo()
	{
		int numberOfErrors = 0;

		while (!this._cancellationTokenSource.IsCancellationRequested)
		{
			try
			{
				using (var cpuCounter = new PerformanceCounterCpu())
				{
					using (var processSampler = new ProcessCpuSampler())
					{
						// Waits briefly after the samplers take their baselines, so the first
						// sample covers a non-empty interval.
						Thread.Sleep(100);

						while (!this._cancellationTokenSource.IsCancellationRequested)
						{
							PerformanceSample newInfo = processSampler.Sample();
							double cpuUsage = cpuCounter.GetCpuUsage();
							ISizeInfo sizeInfo = this._infoProvider.GetInfo();
							var lastCpuUsage = new CpuUsageSnapshot(cpuUsage, sizeInfo.TotalBytes, sizeInfo.UsedBytes);

							// The two properties are written one after the other, so a reader on
							// another thread may see values from different iterations.
							this.Info = newInfo;
							this.LastCpuUsage = lastCpuUsage;

							Thread.Sleep(1000);
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				// Ожидаемо если произошла отмена.
				break;
			}
			catch (Exception ex)
			{
				// Logs the first failure and then every 180th one (counts 0, 180, 360 and so on).
				// With the one-second pause, that is roughly once every three minutes of
				// continuous failure. The number shown in the message is 1-based.
				if (numberOfErrors % (3 * 60) == 0)
				{
					string format = string.Format("Ошибка при получении общей загрузки ЦП ({0})", numberOfErrors + 1);

					PerformanceLog.LogException(ex, format);
				}

				++numberOfErrors;

				Thread.Sleep(1000);
			}
		}
	}
}

public static class PerformanceInfoExtensions
{
	public static PerformanceServerInfo ToServerInfo(this ConfigSource performanceProvider)
	{
		var info = performanceProvider.Info;
		// RamMegabytes is truncated toward zero by the int cast, so 511.9 becomes 511.
		return new PerformanceServerInfo
		{
			MacroscopCpu = info.CpuPercent,
			ThreadsCount = info.ThreadCount,
			MacroscopRam = (int)info.RamMegabytes
		};
	}
}

public struct PerformanceSample
{
	public readonly double CpuPercent;
	public readonly double RamMegabytes;
	public readonly int ThreadCount;

	public PerformanceSample(double cpu, double ram, int threadsCount)
	{
		this.CpuPercent = cpu;
		this.RamMegabytes = ram;
		this.ThreadCount = threadsCount;
	}
}

