/// <summary>
/// Exposes two integer arrays named lower and upper bounds.
/// </summary>
public interface IRangeIndexes
{
    int[] LowerBounds { get; }
    int[] UpperBounds { get; }
}
