/*
 * Static holder for one mode name constant, Swap.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public static class ModeNames
{
    public const string Swap = "swap";
}
#pragma warning restore 1591
