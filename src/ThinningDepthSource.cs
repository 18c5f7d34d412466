/// <summary>
/// Exposes ChannelAnalyser.ReinitCounter as the IChannelAnalyser thinning depth.
/// </summary>
internal sealed class ThinningDepthSource : IChannelAnalyser
{
    public int ThinningDepth => ChannelAnalyser.ReinitCounter;
}
