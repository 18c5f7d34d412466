/// <summary>
/// Read-only pair of long offsets marking where a range starts and ends.
/// </summary>
public interface IByteRange
{
    long StartOffset { get; }
    long EndOffset { get; }
}
