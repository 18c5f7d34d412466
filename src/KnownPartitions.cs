/// <summary>
/// Holds partition name constants, where Swap is the compile-time string "swap".
/// </summary>
public static class KnownPartitions
{
    public const string Swap = "swap";
}
