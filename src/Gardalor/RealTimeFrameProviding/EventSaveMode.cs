namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// How the archive keeps an event of a type (EventSaveable). The names are those the event
    /// classes of the several versions give.
    /// </summary>
    public enum EventSaveMode
    {
        None = 0,
        DoNotSave = None,
        NeverSave = None,
        NotSave = None,
        SaveNothing = None,
        Save,
        Always,
        All,
        SaveInUnifiedLog,
        SaveInAlarmListAndInUnifiedLog,
        AddToLog,
        SaveBySetting,
        SaveToFileDatabaseIfCondition,
        OnlySaveToFileDatabase,
        ByEvent,
        AsPacket,
        Continuous,
        Opened,
        PerSubsystem,
        RawEvent,
        Narrow,
        Medium,
        Wide
    }
}
