/*
 * Read-only access to two integer arrays, one of widths and one of heights.
 */
#region

#endregion

public interface IDimensionInfo
{
    int[] Widths { get; }

    int[] Heights { get; }
}
