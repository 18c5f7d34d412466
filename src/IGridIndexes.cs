/// <summary>
/// Exposes column and row index arrays for a grid.
/// </summary>
public interface IGridIndexes
{
    int[] Columns { get; }

    int[] Rows { get; }
}
