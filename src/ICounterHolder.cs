/// <summary>
/// Exposes a single read-only integer counter.
/// </summary>
public interface ICounterHolder
{
    int Counter { get; }
}
