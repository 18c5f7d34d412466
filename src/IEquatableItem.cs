/// <summary>
/// Item that can be compared to another item and that also reports hit and miss counts.
/// </summary>
public interface IEquatableItem
{
	bool IsEqualTo(IEquatableItem other);
	int Hits { get; }
	int Misses { get; }
}
