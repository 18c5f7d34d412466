/*
 * Describes one archive entry: its source, sequence number, UTC start and end, byte count and
 * duration. All of these are readonly fields that the constructor sets once.
 */
using System;

public class ArchiveEntry
{
    public readonly ArchiveIdentity Source;
    public readonly int Sequence;
    public readonly DateTime StartTimeUtc;
    public readonly DateTime EndTimeUtc;
    public readonly long ByteCount;
    public readonly double Duration;

    public ArchiveEntry(ArchiveIdentity source, int sequence, DateTime startTimeUtc, DateTime endTimeUtc, long byteCount, double duration)
    {
        Source = source;
        Sequence = sequence;
        StartTimeUtc = startTimeUtc;
        EndTimeUtc = endTimeUtc;
        ByteCount = byteCount;
        Duration = duration;
    }
}
