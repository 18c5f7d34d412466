namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event as an archive search returns it.
    /// </summary>
    public interface IArchiveEvent
    {
        RawEvent RawEvent { get; }
    }
}
