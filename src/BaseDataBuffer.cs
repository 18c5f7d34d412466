/*
 * Pairs a plain description/type/size record with an abstract payload writer that tracks its own
 * throughput. RecordSentBytes adds the current tick count and the byte count to two statistics
 * objects, and GetFillRatio combines their averages. Write and Dispose are left to derived
 * classes.
 */
using Gardalor.Util;
using System;

public class DescribedSizeItem
{
    string description;
    string type;
    long size;
    
    public string Description => this.description;
    public string Type => this.type;
    public long Size => this.size;


    public DescribedSizeItem(string description, string type, long size)
    {
        this.description = description;
        this.type = type;
        this.size = size;
    }
}
public abstract class ThroughputTrackingWriter : IDisposable, Gardalor.IPayloadWriter
{
    private TickCountFlowStatistics timestampStat = new TickCountFlowStatistics(5000, 5, 0);
    private DoubleFlowStatistics dataSizeStat = new DoubleFlowStatistics(100, 5, 0);

    public double GetFillRatio()
    {
        // For example, an average payload of 2000 and a tick average of 100 give 2000 * (1000 /
        // 100) = 20000.
        return dataSizeStat.Avg * (1000.0 / timestampStat.Avg);
    }

    protected void RecordSentBytes(int dataLength)
    {
        timestampStat.Add(Environment.TickCount);
        dataSizeStat.Add(dataLength);
    }

    public abstract bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);

    public abstract void Dispose();
}
