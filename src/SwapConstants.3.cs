/// <summary>
/// Holds one string constant, Swap, whose value is lowercase "swap".
/// </summary>
public static class SwapConstants
{
    public const string Swap = "swap";
}
