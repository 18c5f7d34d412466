/// <summary>
/// Shared small contracts: a start and end offset range, equivalence between items, two channel
/// flags, and tolerance-based range checks for times or integers.
/// </summary>
public interface IOffsetRange
{
    long StartOffset { get; }
    long EndOffset { get; }
}

public interface IEquivalentItem
{
    bool IsEquivalentTo(IEquivalentItem other);
}

internal struct ChannelFlags2
{
    public bool IsEnabled;
    public bool IsAutoRestart;
}

public partial interface IRangeChecker
{
    bool IsInRange(System.DateTime start, System.DateTime end, double tolerance);
    bool IsInRange(int value, double tolerance);
}
