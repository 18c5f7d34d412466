namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The server's side of the system events channel: the server puts its system events in.
    /// </summary>
    public interface IServerRealTimeSystemEventsChannel : IRealTimeSystemEventsChannel
    {
        void DistributeSystemEvent(CoreEvent coreEvent);
    }
}
