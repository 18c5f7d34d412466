/// <summary>
/// Holds the swap key constant as a string.
/// </summary>
public static class SwapConstants
{
    public const string SwapKey = "swap";
}
