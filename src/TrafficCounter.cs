/*
 * Accumulates five traffic counters from concurrent Add calls and hands them out as a
 * TrafficSnapshot, resetting each counter to zero as it is read. Every field is updated with
 * Interlocked, so no lock is held. The five fields are exchanged one at a time, so an Add that
 * runs during TakeSnapshot can land partly in this snapshot and partly in the next.
 */
using System;
using System.Threading;

public class TrafficCounter
{
    private int _totalCpuPercentage;
    private int _processedCount;
    private int _inQueueCount;
    private int _dropedCount;
    private int _duplicatesCount;

    public void Add(int totalCpu, int processed, int inQueue, int droped, int dublicates)
    {
        Interlocked.Add(ref _totalCpuPercentage, totalCpu);
        Interlocked.Add(ref _processedCount, processed);
        Interlocked.Add(ref _inQueueCount, inQueue);
        Interlocked.Add(ref _dropedCount, droped);
        Interlocked.Add(ref _duplicatesCount, dublicates);
    }

    public TrafficSnapshot TakeSnapshot()
    {
        // Exchange with 0 returns the total and starts the next window in one step, so an Add
        // between the read and the reset is not lost.
        var currentTotlaCpuPercentage = Interlocked.Exchange(ref _totalCpuPercentage, 0);
        var proceesCount = Interlocked.Exchange(ref _processedCount, 0);
        var inQueueCount = Interlocked.Exchange(ref _inQueueCount, 0);
        var dropedCount = Interlocked.Exchange(ref _dropedCount, 0);
        var dublicates = Interlocked.Exchange(ref _duplicatesCount, 0);

        // NOTE: cast 'int' to 'ushort' can lead to data loss or weird values, use safe cast
        var totalCpuShort = ConvertToUShortSafe(currentTotlaCpuPercentage);
        var processedShort = ConvertToUShortSafe(proceesCount);
        var inqueueShort = ConvertToUShortSafe(inQueueCount);
        var dropedShort = ConvertToUShortSafe(dropedCount);
        var dublicatesShort = ConvertToUShortSafe(dublicates);

        // Argument order fixes the mapping: CPU total, processed, queued, dropped and duplicates
        // become CounterOne through CounterFive.
        return new TrafficSnapshot
        (
            totalCpuShort, processedShort, inqueueShort, dropedShort, dublicatesShort
        );
    }

    private static ushort ConvertToUShortSafe(int value)
    {
        // Values above 65535 are clamped; for example, 70000 becomes 65535. A negative value makes
        // Convert.ToUInt16 throw OverflowException.
        return value <= ushort.MaxValue ? Convert.ToUInt16(value) : ushort.MaxValue;
    }
}
