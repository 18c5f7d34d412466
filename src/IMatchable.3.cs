/// <summary>
/// Pairwise match test against another IMatchable instance, returning a boolean.
/// </summary>
public interface IMatchable
{
    bool Matches(IMatchable other);
}
