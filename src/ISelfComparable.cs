/// <summary>
/// Tells whether another ISelfComparable matches this one.
/// </summary>
public interface ISelfComparable
{
    bool Matches(ISelfComparable candidate);
}
