/// <summary>
/// Holds the protocol's maximum batch size constant.
/// </summary>
public static class ProtocolConstants
{
    public const int MaxBatchSize = 9;
}
