/// <summary>
/// Single-method contract that returns byte counters as IByteCounters.
/// </summary>
public interface IRecordProvider
{
    IByteCounters GetByteCounters();
}
