/// <summary>
/// Pair of long byte counters, one inbound and one outbound.
/// </summary>
public interface IByteTotals
{
    long BytesIn { get; }

    long BytesOut { get; }
}
