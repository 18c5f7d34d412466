/*
 * Measures this process's CPU share, private memory and thread count. Each Sample call compares
 * processor time and wall-clock time against the values saved at the previous call, or at
 * construction, and then stores the new values.
 */
using System;
using System.Diagnostics;

using Gardalor;
using CommonTools;

internal class ProcessCpuSampler : IDisposable
{
    private readonly Process _currentProcess;
    private TimeSpan _prevCpuTime;
    private DateTime _prevStopWatch;

    public ProcessCpuSampler()
    {
        this._currentProcess = Process.GetCurrentProcess();
        this._prevCpuTime = this._currentProcess.TotalProcessorTime;
        this._prevStopWatch = DateTime.UtcNow;
    }

    public void Dispose()
    {
        this._currentProcess.Dispose();
    }

    public PerformanceSample Sample()
    {
        // Refresh discards cached process data so the counters below are current.
        this._currentProcess.Refresh();
        TimeSpan curTime = this._currentProcess.TotalProcessorTime;
        DateTime curStopWatch = DateTime.UtcNow;

        // Example: 400 ms of processor time over 1000 ms on 4 processors gives 400 / 1000 * 100 /
        // 4 = 10 percent.
        double cpu = (curTime - this._prevCpuTime).TotalMilliseconds /
                     (curStopWatch - this._prevStopWatch).TotalMilliseconds * 100.0 /
                     Environment.ProcessorCount;
        this._prevCpuTime = curTime;
        this._prevStopWatch = curStopWatch;

        double cpuUsage = MathComparableUtils<double>.Clamp(cpu, 0, 100);

        // Converts bytes to mebibytes.
        double ram = this._currentProcess.PrivateMemorySize64 / (1024d * 1024d);

        int threadsCount = this._currentProcess.Threads.Count;

        return new PerformanceSample(cpuUsage, ram, threadsCount);
    }
}
