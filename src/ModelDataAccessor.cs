using Gardalor;

public static class ModelDataAccessor
{
    internal static IChannelFilter Current { get; set; }

    /// <summary>
    /// Both values are null when no filter has been set.
    /// </summary>
    public static int[] PrimaryIndices => Current?.AllowedChannels;

    public static int[] SecondaryIndices => Current?.BlockedChannels;
}
