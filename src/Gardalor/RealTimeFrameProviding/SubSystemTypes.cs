namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The part of the server that a system initiator speaks for (SystemEventInitiator).
    /// </summary>
    public enum SubSystemTypes
    {
        System = 0,
        Server = 1,
        Core = 2,
        CoreSystem = 3,
        Archive = 4,
        Archiving = 5,
        ArchiveSystem = 6,
        Analysis = 7,
        Client = 8,
        ClientServer2 = 9
    }
}
