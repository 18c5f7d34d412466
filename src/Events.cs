/*
 * Defines the binary layout of a record file and reads records back from it. FileHeader holds a
 * creation time, a UTC offset, a version and a fixed payload length, and converts to and from a
 * 32-byte block. RecordReader parses that header from the start of a MemoryStream, then scans for
 * records made of a 0xFFFF marker, a 2-byte minute offset and a payload of the header's length.
 * ChannelMetrics combines a StreamStatisticsTracker and a ChannelCounter into one JoystickState
 * snapshot with values clamped to short.
 */
using System;
using System.IO;
using System.Linq;
using Gardalor.IpDevices;

public class FileHeader
{
    private readonly DateTime utcTime;
    private readonly TimeSpan utcOffset;
    private readonly int payloadLength;
    private readonly Version version;
    private readonly int dataOffset;

    public DateTime UtcTime => utcTime;
    public DateTime LocalTime => utcTime + utcOffset;
    public int PayloadLength => payloadLength;
    public int DataOffset => dataOffset;
    public Version Version => version;


    public static readonly Version DefaultVersion = new Version(1, 0);
    /// <summary>
    /// HeaderSize counts the three int fields and the two 8-byte fields (28 bytes) but not the
    /// trailing payload length. Serialize adds that int, giving a 32-byte block.
    /// </summary>
    public const int HeaderSize = 4 + 4 + 4 + 8 + 8;

    private FileHeader(int id, Version version, DateTime utc, TimeSpan offs, int rt)
    {
        // CreateCurrent passes HeaderSize here, so DataOffset is 28 and the reader seeks to 28 + 4
        // = 32, just past the header.
        dataOffset = id;
        utcTime = utc;
        utcOffset = offs;
        this.version = version;
        payloadLength = rt;
    }

    public static FileHeader CreateCurrent(int rt)
    {
        // Local time's offset from UTC at creation, e.g. 2 hours for a clock two hours ahead,
        // which is stored as 120.0 minutes.
        TimeSpan offset = DateTime.Now - DateTime.UtcNow;
        return new FileHeader(HeaderSize, 
            DefaultVersion, 
            DateTime.UtcNow, 
            offset, 
            rt);
    }

    public byte[] Serialize()
    {
        int len = sizeof(int);
        // Field order and sizes here must match Deserialize: data offset, major, minor, time as
        // ToBinary, offset minutes, payload length.
        byte[] data = new byte[HeaderSize + len];
        using(var ms = new MemoryStream(data))
        {
            byte[] buffer = BitConverter.GetBytes(dataOffset);
            ms.Write(buffer, 0, buffer.Length);
            buffer = BitConverter.GetBytes(version.Major);
            ms.Write(buffer, 0, buffer.Length);
            buffer = BitConverter.GetBytes(version.Minor);
            ms.Write(buffer, 0, buffer.Length);
            buffer = BitConverter.GetBytes(utcTime.ToBinary());
            ms.Write(buffer, 0, buffer.Length);
            // TotalMinutes is a double, so this field takes 8 bytes.
            buffer = BitConverter.GetBytes(utcOffset.TotalMinutes);
            ms.Write(buffer, 0, buffer.Length);
            buffer = BitConverter.GetBytes(payloadLength);
            ms.Write(buffer, 0, buffer.Length);
        }
        return data;
    }

    public static FileHeader Deserialize(byte[] data, int start)
    {
        // Reads from start in the order Serialize wrote. BitConverter uses the machine's byte
        // order on both sides.
        int idx = start;
        
        int id = BitConverter.ToInt32(data, idx); idx += sizeof(int);
        int vermaj = BitConverter.ToInt32(data, idx); idx += sizeof(int);
        int vermin = BitConverter.ToInt32(data, idx); idx += sizeof(int);
        DateTime utc = DateTime.FromBinary(BitConverter.ToInt64(data, idx)); idx += sizeof(long);
        double offset = BitConverter.ToDouble(data, idx); idx += sizeof(double);
        int rt = BitConverter.ToInt32(data, idx); idx += sizeof(int);

        TimeSpan offs = TimeSpan.FromMinutes(offset);
        return new FileHeader(id, new Version(vermaj, vermin), utc, offs, rt);
    }
}

public class RecordReader : IDisposable, IItemProvider
{
    private readonly MemoryStream stream;

    private FileHeader header;
    private bool HasMoreData()
    {
        // A record needs 2 marker bytes, 2 offset bytes and PayloadLength payload bytes, hence
        // PayloadLength + 4 remaining bytes. header must already be set by GetCurrentItem.
        return (stream.Length - stream.Position) >= (header.PayloadLength + 4);
    }

    public RecordReader(MemoryStream ms)
    {
        stream = ms;
    }

    /// <summary>
    /// Must run before TryReadNext, because it loads the header from buffer offset 0 and positions
    /// the stream at the first record.
    /// </summary>
    public FileHeader GetCurrentItem()
    {
        header = 
            FileHeader.Deserialize(stream.GetBuffer(), 0);

        stream.Seek(header.DataOffset + 4,
            SeekOrigin.Begin);
        
        return header;
    }

    public bool TryReadNext(out FrameRecord eventData)
    {
        eventData = null;

        // skip alignment bytes
        byte[] magic = new byte[2];
        byte[] tzoff = new byte[2];

        while ( HasMoreData() ) 
        {

            stream.Read(magic, 0, 2); // 0xffff
            // When the two bytes are not both 0xFF, stepping back one byte slides the search
            // forward by a single byte, so a marker at an odd position is still found.
            if ( magic.Any(x=> x != 0xFF))
            {
                stream.Seek(-1, SeekOrigin.Current);
                continue;
            }

            // These two bytes are read as an unsigned minute count added to the header's local
            // time, so 90 gives a timestamp 1 h 30 min later.
            stream.Read(tzoff, 0, 2);

            byte[] data = new byte[header.PayloadLength];
            stream.Read(data, 0, header.PayloadLength);

            DateTime r = header.LocalTime + 
                         TimeSpan.FromMinutes(BitConverter.ToUInt16(tzoff, 0));
            
            
            // r is the header's local time, so the header's offset (in whole minutes) is attached to it.
            TimeSpan offs = TimeSpan.FromMinutes(Math.Round((header.LocalTime - header.UtcTime).TotalMinutes));
            eventData = new FrameRecord(new DateTimeOffset(DateTime.SpecifyKind(r, DateTimeKind.Unspecified), offs), data);

            return true;
        }

        return false;
    }

    public void Dispose()
    {
        stream?.Dispose();
    }
}

public class FrameRecord
{
    public readonly DateTimeOffset Timestamp;
    public readonly byte[] Payload;

    public FrameRecord(DateTimeOffset timestamp, byte[] payload)
    {
        Timestamp = timestamp;
        Payload = payload;
    }
}

public class ChannelMetrics
{
    private readonly ushort streamId;
    private readonly ChannelCounter counter;
    private readonly StreamStatisticsTracker tracker;


    public ChannelMetrics(ushort sid, StreamStatisticsTracker chStat, ChannelCounter frmCtr)
    {
        streamId = sid;
        tracker = chStat;
        counter = frmCtr;
    }

    public JoystickState TakeSnapshot()
    {
        // A null tracker or counter yields 0 for its values instead of throwing.
        int mainFrames = tracker?.GetVideoFrameCount(ChannelStreamTypes.Main) ?? 0;
        int mainSeconds = tracker?.GetDeltaSecondsTotal(ChannelStreamTypes.Main) ?? 0;
        int subFrames = tracker?.GetVideoFrameCount(ChannelStreamTypes.Sub) ?? 0;
        int subSeconds = tracker?.GetDeltaSecondsTotal(ChannelStreamTypes.Sub) ?? 0;
        int videoFrames = tracker?.GetVideoFrameCount(ChannelStreamTypes.Video) ?? 0;
        int videoSeconds = tracker?.GetDeltaSecondsTotal(ChannelStreamTypes.Video) ?? 0;
        int analyticsFrames = tracker?.GetVideoFrameCount(ChannelStreamTypes.VideoAnalitics) ?? 0;
        int analyticsSeconds = tracker?.GetDeltaSecondsTotal(ChannelStreamTypes.VideoAnalitics) ?? 0;
        int secondCount = counter?.GetSecondCount() ?? 0;
        int firstCount = counter?.GetFirstCount() ?? 0;
        // The order of the first and second counts is swapped relative to secondCount and firstCount as declared;
        // the order must match what JoystickState's constructor expects.
        return new JoystickState(streamId, ClampToShort(mainFrames), ClampToShort(mainSeconds), ClampToShort(subFrames), ClampToShort(subSeconds), ClampToShort(videoFrames), ClampToShort(videoSeconds), ClampToShort(analyticsFrames), ClampToShort(analyticsSeconds), ClampToShort(firstCount), ClampToShort(secondCount));
    }

    /// <summary>
    /// The logging loop calls this right after TakeSnapshot, so the next snapshot counts only new
    /// frames.
    /// </summary>
    public void ResetCounters()
    {
        tracker?.Reset();
        counter?.Reset();
    }

    private static short ClampToShort(int value)
    {
        // Values above short.MaxValue are capped, so 40000 becomes 32767.
        if (value <= short.MaxValue)
        {
            return Convert.ToInt16(value);
        }
        return short.MaxValue;
    }
}
