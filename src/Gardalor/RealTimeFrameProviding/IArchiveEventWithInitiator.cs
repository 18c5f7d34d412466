namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event of the unified log as an archive search returns it, with who caused it.
    /// </summary>
    public interface IArchiveEventWithInitiator : IArchiveEvent
    {
        EventInitiator EventInitiator { get; }
    }
}
