namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The channel through which the server's system events (those of no camera) reach their
    /// subscribers; hosts hand it out by this type.
    /// </summary>
    public interface IRealTimeSystemEventsChannel
    {
    }
}
