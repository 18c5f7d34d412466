public static class StorageKeys
{
    /// <summary>
    /// Constant key for the swap entry, so users share one string and a typo cannot split it.
    /// </summary>
    public const string SwapKey = "swap";
}
