/// <summary>
/// Holds SwapCommand, the constant command text "swap".
/// </summary>
public static class SwapCommands
{
    public const string SwapCommand = "swap";
}
