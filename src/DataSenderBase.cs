/*
 * Base class for writers that keep a running throughput estimate: subclasses call RecordSample
 * once per send, and GetMbPerSec combines the averages of the two statistics that call feeds.
 */
using System;
using Gardalor.Util;

// ReSharper disable once CheckNamespace
public abstract class DataSenderBase : IDisposable, IStreamWriter
{
    public abstract bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);

    public abstract void Dispose();

    public double GetMbPerSec()
    {
        // Scales the average sample size by 1000 over the timestamp statistic's average: sizes
        // averaging 4000 with a timestamp average of 20 give 4000 * 50 = 200000.
        var kbPerSec = _dataSizeStat.Avg * (1000.0 / _timestampStat.Avg);
        return kbPerSec;
    }

    protected void RecordSample(int bytesCount)
    {
        // Both statistics get exactly one entry per call, so their averages describe the same set
        // of sends.
        _timestampStat.Add(Environment.TickCount);
        _dataSizeStat.Add(bytesCount);
    }

    private readonly TickCountFlowStatistics _timestampStat = new TickCountFlowStatistics(5000, 5, 0);
    private readonly DoubleFlowStatistics _dataSizeStat = new DoubleFlowStatistics(1*100, 5, 0);
}
