/// <summary>
/// Equality is by tick count, but GetHashCode is not overridden, so equal values can hash
/// differently in dictionaries.
/// </summary>
public class TickValue
{
    public long Ticks;
    public TickValue(long ticks) {
        Ticks = ticks;
    }

    public override bool Equals(object obj) {
        return (obj is TickValue) ? Equals((TickValue)obj) : false;
    }

    protected bool Equals(TickValue other) {
        return Ticks == other.Ticks;
    }
};
