/*
 * Samples machine and process load on a background thread and publishes each sample as a new
 * PerformanceServerInfo. Start2 launches MonitorLoop, which builds a CPU counter and paired
 * network counters per adapter. Then, on each interval, it reads CPU, thread count, memory and
 * network load under MetricsLock. Averages and trends come from running sums in static fields;
 * ResetAverages clears them after five samples and again on Stop. Each finished snapshot is
 * swapped into _currentInfo under _infoLock, and Stop only raises a flag that both loops in
 * MonitorLoop poll.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer;
using System.Net.NetworkInformation;
using Gardalor.ClientServer.Common.Services;
using McMonitorCommon;

public class PerformanceMonitor
{
    /// <summary>
    /// Set by Start2 and cleared by Stop; nothing in the loop reads it, so it reports the last call
    /// made rather than whether the thread is alive.
    /// </summary>
    private static bool _isRunning = false;
    /// <summary>
    /// Polled by both the outer rebuild loop and the inner sampling loop; Start2 clears it before
    /// launching the thread.
    /// </summary>
    private static bool _stopRequested = false;

    #region Переменные

    private static PerformanceCounter _cpuCounter;
    private static PerformanceCounter _memoryCounter;
    private static CpuLoadCounter _cpuLoadCounter;
    private static PerformanceCounter _bandwidthCounter;
    private static PerformanceCounter _bytesCounter;
    /// <summary>
    /// Baselines for the trends, captured on the fifth sample of each cycle and kept across
    /// ResetAverages, so the next cycle's trends are measured against them.
    /// </summary>
    private static int _cpuBase;
    private static int _ramBase;
    /// <summary>
    /// Divisor in the trend formula together with the sample count; changing it scales both trends.
    /// </summary>
    private static int _trendPeriod = 15;
    private static int _cpu;
    private static int _cpuLoad;
    private static int _totalRam;
    private static int _usedRam;
    private static int _processRam;
    private static int _avgCpu;
    private static int _avgRam;
    private static int _availableRam;
    private static int _avgAvailableRam;
    private static double _networkLoad;
    private static int _cpuTrend;
    private static int _ramTrend;
    /// <summary>
    /// Counts samples in the current averaging cycle, running 1 to 5 before ResetAverages sets it
    /// back to 0.
    /// </summary>
    private static int _sampleCount = 0;
    /// <summary>
    /// Public so other code can hold it while it reads the metric fields; the sampling pass holds
    /// it for the whole read-and-average step.
    /// </summary>
    public static object MetricsLock = new object();
    /// <summary>
    /// This list also serves as the lock that guards both counter lists and _adapters during
    /// rebuild and sampling.
    /// </summary>
    private static List<PerformanceCounter> _networkLoadCounters = new List<PerformanceCounter>();
    private static List<PerformanceCounter> _networkSpeedCounters = new List<PerformanceCounter>();
    private static object _infoLock = new object();
    private static PerformanceServerInfo _currentInfo = new PerformanceServerInfo();
    private static int _threadsCount;
    private static int _cpuSum = 0;
    private static int _ramSum = 0;
    private static int _availableRamSum = 0;
    /// <summary>
    /// Set true after the first averages step succeeds; nothing here sets it back to false, and
    /// volatile makes the write visible to other threads without a lock.
    /// </summary>
    public static volatile bool DataReady;
    private static int _updateIntervalMs = 5000;
    /// <summary>
    /// Keyed by the counter instance name, which is the same key the sampling pass uses to update
    /// Load.
    /// </summary>
    private static Dictionary<string, NtwAdapterInfo> _adapters = new Dictionary<string, NtwAdapterInfo>();
    #endregion

    #region Свойства-инкапсуляторы

    public static bool IsRunning => _isRunning;


    /// <summary>
    /// Возвращает актуальное значение с данными по загрузке сервера
    /// </summary>
    public static PerformanceServerInfo CurrentInfo
    {
        // The lock orders the read against the swap in MonitorLoop, and the caller gets the shared
        // snapshot object itself, not a copy.
        get
        {
            lock (_infoLock)
            {
                return _currentInfo;
            }
        }
    }

    /// <summary>
    /// Each sample overwrites this from the platform CPU load counter, so a value set from outside
    /// lasts only until the next sample.
    /// </summary>
    public static int CpuLoad
    {
        get => _cpuLoad;
        set => _cpuLoad = value;
    }
    #endregion

    /// <summary>
    /// There is no _isRunning check, so each call starts another thread working on the same static
    /// fields.
    /// </summary>
    public static void Start2()
    {
        try
        {
            _isRunning = true;
            _stopRequested = false;
            // Runs as a background thread with AppHelpers.ThreadStackSize as its stack, so it does
            // not keep the process alive on exit.
            new Thread(new ThreadStart(MonitorLoop), AppHelpers.ThreadStackSize)
            {
                Name = "PerformanceThread",
                IsBackground = true
            }.Start();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при старте процесса мониторинга за производительностью");
        }
    }
    /// <summary>
    /// The outer loop rebuilds every counter whenever the inner sampling loop ends through an
    /// exception, pausing 300 ms between attempts.
    /// </summary>
    private static void MonitorLoop()
    {

        while (!_stopRequested)
        {
            try
            {
                #region Создание счетчиков производительности
                try
                {
                    _cpuCounter = new PerformanceCounter();
                    _cpuCounter.CategoryName = "Processor";
                    _cpuCounter.CounterName = "% Processor Time";
                    _cpuCounter.InstanceName = "_Total";
                    // The first NextValue on a rate counter returns 0 and only primes it; a
                    // missing category or instance also throws here, which selects the fallback.
                    _cpuCounter.NextValue();
                }
                catch (Exception)
                {
                    LogHost.ApplicationLogger.LogInfo("Performance Error. Не удалось создаnь системный счетчик производительности: % Processor Time\\_Total");
                    // Falls back to this process's own CPU time, which is not primed, so its first
                    // reading may be 0.
                    _cpuCounter = new PerformanceCounter();
                    _cpuCounter.CategoryName = "Process";
                    _cpuCounter.CounterName = "% Processor Time";
                    _cpuCounter.InstanceName = Process.GetCurrentProcess().ProcessName;
                }
                _cpuLoadCounter = AppHelpers.PlatformServices.GetProvider().CreateCpuLoadCounter();

                try
                {
                    PerformanceCounterCategory performanceCounterCategory = new PerformanceCounterCategory("Network Interface");
                    var instanceNames = performanceCounterCategory.GetInstanceNames();
                    // All three collections are cleared and refilled under the same lock the
                    // sampling pass takes, so a sample never sees them half-built.
                    lock (_networkLoadCounters)
                    {
                        _networkSpeedCounters.Clear();
                        _networkLoadCounters.Clear();
                        _adapters.Clear();
                        foreach (string instanceName in instanceNames)
                        {
                            if (instanceName == null)
                                continue;
                            // Instances named lo in any letter case get no counters and no adapter
                            // entry.
                            if (instanceName.ToLowerInvariant() == "lo")
                                continue; //Пропускание loopback

                            _bandwidthCounter = new PerformanceCounter();
                            _bandwidthCounter.CategoryName = "Network Interface";
                            _bandwidthCounter.CounterName = "Current Bandwidth";
                            _bandwidthCounter.InstanceName = instanceName;
                            _networkSpeedCounters.Add(_bandwidthCounter);

                            _bytesCounter = new PerformanceCounter();
                            _bytesCounter.CategoryName = "Network Interface";
                            _bytesCounter.CounterName = "Bytes Total/sec";
                            _bytesCounter.InstanceName = instanceName;
                            _networkLoadCounters.Add(_bytesCounter);

                            // A repeated instance name makes Add throw, which lands in the catch
                            // below and leaves the collections filled only up to that adapter.
                            _adapters.Add(instanceName, new NtwAdapterInfo(instanceName, 0, false));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, "Не удалось инициализировать сетевые счетчики производительности");
                }

                #endregion

                // Holds the tick count of the last sample; starting it at now delays the first
                // sample by one interval.
                int num = 0x0;
                num = Environment.TickCount;
                try
                {
                    Process currentProcess = Process.GetCurrentProcess();
                    while (!_stopRequested)
                    {
                        // The sample runs only when AppHelpers.IsTickIntervalElapsed returns true
                        // for num and _updateIntervalMs, and num then restarts from the current
                        // tick.
                        if (AppHelpers.IsTickIntervalElapsed(num, _updateIntervalMs))
                        {
                            num = Environment.TickCount;
                            // Process caches its data, so Refresh is needed for Threads and
                            // PrivateMemorySize64 to reflect this moment.
                            currentProcess.Refresh();
                            // A fresh object per sample means the snapshot already handed out
                            // through CurrentInfo is never written to.
                            PerformanceServerInfo psi = new PerformanceServerInfo();
                            lock (MetricsLock)
                            {
                                #region Получение данных по загрузке
                                try
                                {
                                    // If either read throws, the field keeps its previous value,
                                    // so the snapshot repeats the last good reading.
                                    _cpu = (int)_cpuCounter.NextValue();
                                    _cpuLoad = (int)_cpuLoadCounter.ReadValue();
                                }
                                catch (Exception ex)
                                {
                                    LogHost.LogException(ex, "Ошибка в рабочей функции мониторинга. Получение загрузки процессора.");
                                }
                                psi.CurrentCPU = _cpu;
                                try
                                {
                                    _threadsCount = currentProcess.Threads.Count;
                                }
                                catch (Exception ex)
                                {
                                    LogHost.LogException(ex, "Ошибка в рабочей функции мониторинга. Получение кол-ва потоков.");
                                }
                                psi.ThreadsCount = _threadsCount;
                                try
                                {
                                    // 1048576 is 1024×1024, so the size is in whole megabytes,
                                    // e.g. 52,428,800 bytes gives 50. On failure it becomes -1,
                                    // while the system memory fields keep their last values.
                                    _processRam = (int)(currentProcess.PrivateMemorySize64 / 1048576L);
                                    UpdateMemoryInfo();
                                }
                                catch (Exception ex)
                                {
                                    LogHost.LogException(ex, "Ошибка в рабочей функции мониторинга. Получение данных потребления памяти.");
                                    _processRam = -1;
                                }
                                psi.CurrentRAM = _usedRam;
                                psi.SystemTotalRAM = _totalRam;
                                psi.AvailableRAM = _availableRam;
                                psi.BrirarelRAM = _processRam;
                                try
                                {
                                    lock (_networkLoadCounters)
                                    {
                                        foreach (PerformanceCounter counterLoad in _networkLoadCounters)
                                        {
                                            foreach (PerformanceCounter counterSpeed in _networkSpeedCounters)
                                            {
                                                // The two lists were filled in pairs per instance
                                                // name, so this match links each load counter to its
                                                // own bandwidth counter.
                                                if (counterLoad.InstanceName == counterSpeed.InstanceName)
                                                {
                                                    var speed = counterSpeed.NextValue();
                                                    if (speed <= 0)
                                                    {
                                                        //Windows иногда не возвращает значение скорости адаптера. В этом случае необходимо найти скорость скорость с помощью класса NetworkInterface 
                                                        try
                                                        {
                                                            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                                                            {
                                                                // NetworkInterface.Id is compared with the counter
                                                                // instance name without regard to letter case; the
                                                                // first match supplies the speed.
                                                                if (ni.Id == null || counterSpeed.InstanceName == null ||
                                                                    ni.Id.ToUpperInvariant() != counterSpeed.InstanceName.ToUpperInvariant())
                                                                    continue;
                                                                // NetworkInterface.Speed is in bits per second, the
                                                                // same unit as the bandwidth counter.
                                                                speed = ni.Speed;
                                                                break;
                                                            }
                                                            // Reached both when no interface Id matched and when
                                                            // the matching interface reported no speed.
                                                            if (speed <= 0)
                                                            {
                                                                //ni.Speed не смог вернуть значение скорости, ставим по умолчанию 800 Mb/s
                                                                speed = 800000000;
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            LogHost.LogException(ex, "slfdlfdl");
                                                        }
                                                    }
                                                    
                                                    // Converts bytes per second to bits per second (×8),
                                                    // divides by bandwidth in bits per second and scales
                                                    // to a percentage with two decimals. For example,
                                                    // 12,500,000 B/s on 1,000,000,000 bit/s gives 10.00.
                                                    // _networkLoad ends up holding the last matched
                                                    // adapter's value, not a total.
                                                    _networkLoad = Math.Round(Convert.ToDouble((long)counterLoad.NextValue())*8/((long) speed)*100.0, 2);
                                                    // Since the indexer's result is assigned into,
                                                    // NtwAdapterInfo is a reference type, and this
                                                    // updates the same object later placed in snapshot
                                                    // lists.
                                                    _adapters[counterLoad.InstanceName].Load = _networkLoad;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogHost.LogException(ex, "Ошибка в рабочей функции мониторинга. Получение данных по загрузке сетевых адаптеров.");
                                }
                                psi.NetworkLoad = _networkLoad;
                                if (_adapters != null)
                                {
                                    // ToList builds a new list, but it holds the same adapter
                                    // objects that later passes update.
                                    psi.NtwAdaptersList = _adapters.Values.ToList();
                                }
                                #endregion

                                #region Вычисление средних и трендов
                                try
                                {
                                    // The baseline is taken from the current reading when four
                                    // samples precede it, so the fifth sample's trend is always 0.
                                    // Samples 1–4 of the next cycle then compare against it.
                                    if (_sampleCount == 4)
                                    {
                                        _cpuBase = _cpu;
                                        _ramBase = _usedRam;
                                    }
                                    _sampleCount++;
                                    _cpuSum = _cpuSum + _cpu;
                                    _ramSum = _ramSum + _usedRam;
                                    _availableRamSum = _availableRamSum + _availableRam;
                                    _avgCpu = _cpuSum/_sampleCount; //средняя
                                    _avgRam = _ramSum/_sampleCount; //средняя
                                    _avgAvailableRam = _availableRamSum / _sampleCount;//средняя
                                    // Integer arithmetic throughout: with base 40 and a second
                                    // sample reading 52, (52−40)×60/(2×15) = 720/30 = 24.
                                    _cpuTrend = (_cpu - _cpuBase)*60/(_sampleCount*_trendPeriod); //тренд цпу
                                    _ramTrend = (_usedRam - _ramBase) * 60/ (_sampleCount * _trendPeriod); //тренд рам
                                    // The averages published at the fifth sample cover all five
                                    // readings, and the next sample starts a new cycle from zero
                                    // sums.
                                    if (_sampleCount == 5)
                                    {
                                        ResetAverages();
                                    }
                                    DataReady = true;
                                }
                                catch (Exception ex)
                                {
                                    LogHost.LogException(ex, "Ошибка в рабочей функции мониторинга. Вычисление средних и трендов.");
                                }
                                psi.AvgCPU = _avgCpu;
                                psi.AvgRAM = _avgRam;
                                psi.AvgAvailableRAM = _avgAvailableRam;
                                psi.TrendCPU = _cpuTrend;
                                psi.TrendRAM = _ramTrend;
                                #endregion
                            }

                            // Publishing happens outside MetricsLock and swaps only the reference,
                            // so readers get either the previous or the new complete snapshot.
                            lock (_infoLock)
                            {
                                _currentInfo = psi;
                            }

                        }
                        // Polling once a second sets both the precision of the interval check and
                        // how quickly a stop request is noticed.
                        AppHelpers.SleepSafely(1000);
                    }
                   
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, "Ошибка в рабочей функции мониторинга");
                }
                // The pause runs both after a stop, when the outer loop then ends, and after a
                // failure, before the counters are rebuilt.
                AppHelpers.SleepSafely(300);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Ошибка при инициализации счетчиков за производительностью");
            }

        }
    }

    /// <summary>
    /// Integer division truncates, e.g. 1,610,612,736 bytes gives 1536 and 1,048,575 bytes gives 0.
    /// </summary>
    private static int ToMegabytes(long bytes)
    {
        return (int)(bytes / 1024L / 1024L);
    }

    /// <summary>
    /// The code takes ReceivedBytes from the platform memory counters as total RAM and SentBytes as
    /// available RAM; used RAM is their difference in megabytes.
    /// </summary>
    private static void UpdateMemoryInfo()
    {
        IByteCounters memoryCounters = AppHelpers.PlatformServices.GetProvider().GetComputerInfo().GetMemoryCounters();
        _totalRam = ToMegabytes(memoryCounters.ReceivedBytes);
        _availableRam = ToMegabytes(memoryCounters.SentBytes);
        _usedRam = ToMegabytes(memoryCounters.ReceivedBytes) - _availableRam;
    }

    /// <summary>
    /// Does not wait for the thread, which exits at its next poll of the flag, up to about a second
    /// plus a 300 ms pause later.
    /// </summary>
    public static void Stop()
    {
        _stopRequested = true;
        ResetAverages();
        _isRunning = false;
    }

    /// <summary>
    /// Only the count and sums are cleared; averages, trends and the CPU and RAM baselines keep
    /// their values until the next sample overwrites them.
    /// </summary>
    public static void ResetAverages()
    {
        _sampleCount = 0;
        _cpuSum = 0;
        _ramSum = 0;
        _availableRamSum = 0;
    }
}
