namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The archive's own kinds of the server's action events (EventSaveable.LowLevelType).
    /// </summary>
    public enum EventTypes
    {
        None = 0,
        EnableRecord,
        SaveFrame,
        RunWasher,
        SetAutoFocus,
        RunExternalApp,
        SendEmail,
        SendSms,
        SetCameraOutput,
        SetCameraPreset
    }
}
