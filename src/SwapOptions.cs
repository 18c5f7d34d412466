/// <summary>
/// Holds the SwapMode string constant; because it is const, its value is inlined at each use site.
/// </summary>
public static class SwapOptions
{
    public const string SwapMode = "swap";
}
