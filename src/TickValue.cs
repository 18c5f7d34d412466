/// <summary>
/// Equality and hashing are by tick count, so equal values hash
/// alike in dictionaries.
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

    public override int GetHashCode() {
        return Ticks.GetHashCode();
    }
};
