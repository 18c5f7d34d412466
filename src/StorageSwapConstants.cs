/// <summary>
/// Static holder of the literal "swap" as a const string, which the compiler copies into each place
/// that uses it.
/// </summary>
public static class StorageSwapConstants {
    public const string SwapValue = "swap";
}
