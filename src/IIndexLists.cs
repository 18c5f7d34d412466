/// <summary>
/// Exposes row and column index arrays through get-only properties.
/// </summary>
public interface IIndexLists
{
    int[] Rows { get; }

    int[] Columns { get; }
}
