/// <summary>
/// The argument is typed by the interface, so it may be another implementing type or null.
/// Implementations must handle both.
/// </summary>
public interface IEquivalenceComparable
{
	bool IsEquivalentTo(IEquivalenceComparable other);
}
