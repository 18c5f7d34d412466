/// <summary>
/// Identity check against another IIdentityComparable, declared separately from object.Equals.
/// </summary>
public interface IIdentityComparable
{
    bool IsSameAs( IIdentityComparable other );
}
