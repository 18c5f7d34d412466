/// <summary>
/// Holds the string constant that names the swap mode.
/// </summary>
public static class SwapModes
{
    public const string SwapModeName = "swap";
}
