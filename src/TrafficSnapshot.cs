/// <summary>
/// Holds five immutable ushort counters, set once by the constructor and read through CounterOne to
/// CounterFive. TrafficCounter.TakeSnapshot fills them with the CPU total and the processed,
/// queued, dropped and duplicate counts, in that order.
/// </summary>
public struct TrafficSnapshot
{
    private readonly ushort _counterOne;
    private readonly ushort _counterTwo;
    private readonly ushort _counterThree;
    private readonly ushort _counterFour;
    private readonly ushort _counterFive;

    public ushort CounterOne => _counterOne;
    public ushort CounterTwo => _counterTwo;
    public ushort CounterThree => _counterThree;
    public ushort CounterFour => _counterFour;
    public ushort CounterFive => _counterFive;

    public TrafficSnapshot(ushort counterOne, ushort counterTwo, ushort counterThree, ushort counterFour, ushort counterFive)
    {
        _counterOne = counterOne;
        _counterTwo = counterTwo;
        _counterThree = counterThree;
        _counterFour = counterFour;
        _counterFive = counterFive;
    }
}
