/// <summary>
/// Shared constant so every user spells the swap key the same way.
/// </summary>
public static class SwapStrings
{
    public const string Swap = "swap";
}
