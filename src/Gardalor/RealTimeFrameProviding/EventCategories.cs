namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Stored as an int with every event in the archive; 0 is the category of an event nobody
    /// classified.
    /// </summary>
    public enum EventCategories
    {
        None = 0,
        Default = None,
        _NULL = None,
        Alarm = 1,
        ExternalEvent = 2,
        SystemService = 3,
        Infrastructure = 4
    }
}
