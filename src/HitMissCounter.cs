/// <summary>
/// Keeps running totals of hits and misses that AddCounts raises by another item's counts;
/// IsEqualTo returns true when either total is greater than the matching total of the given item.
/// </summary>
public class HitMissCounter : IEquatableItem
{
    private int _hits;
    private int _misses;

    public int Hits
    {
        get { return _hits; }
    }
    public int Misses
    {
        get { return _misses; }
    }

    public HitMissCounter() : this(0, 0)
    {
    }

    public HitMissCounter(int hits, int misses)
    {
        this._hits = hits;
        this._misses = misses;
    }

    public bool IsEqualTo(IEquatableItem maxOffset)
    {
        return _hits > maxOffset.Hits || _misses > maxOffset.Misses;
    }

    public void AddCounts(IEquatableItem otherOffset)
    {
        _hits += otherOffset.Hits;
        _misses += otherOffset.Misses;
    }
}
