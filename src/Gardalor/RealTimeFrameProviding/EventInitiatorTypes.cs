namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Stored as an int with the event's initiator and cast back when the archive is read.
    /// </summary>
    public enum EventInitiatorTypes
    {
        System = 0,
        User = 1,
        Client = 2,
        Scenario = 3,
        Scheduler = 4,
        External = 5,
        ExternalEvent = 6,
        Analyst = 7,
        UserScenario = 8
    }
}
