namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// How often events of a type are expected (EventSaveable), from rarest to most frequent. The
    /// names are those the event classes of the several versions give.
    /// </summary>
    public enum EventGenerationFrequency
    {
        OnlyOnce,
        OnUserPropertyChange,
        VerySmall,
        Rarely,
        Rare = Rarely,
        Sparse,
        Occasionally,
        Normal,
        Average = Normal,
        FourTimesPerMinute,
        Often,
        Frequent = Often,
        High,
        Massive,
        MostFrequent,
        Uncontrolled
    }
}
