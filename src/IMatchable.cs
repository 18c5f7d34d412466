/// <summary>
/// Checks whether two IMatchable objects are equivalent, separately from Equals.
/// </summary>
public interface IMatchable
{
    bool IsEquivalentTo(IMatchable o);
}
