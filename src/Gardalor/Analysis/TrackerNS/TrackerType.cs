namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// Selects the tracker mode, with values 0 to 2.
    /// </summary>
    public enum TrackerType
    {
        Tracker = 0,
        PeopleCounter = 1,
        TrackIntersection = 2,
    }
}
