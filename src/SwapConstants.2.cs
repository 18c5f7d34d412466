/// <summary>
/// Holds one shared compile-time string constant, "swap".
/// </summary>
public static class SwapConstants
{
    public const string SwapValue = "swap";
}
