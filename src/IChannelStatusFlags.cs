/// <summary>
/// Internal view of a channel's name and status flags, where only IsEnabled is writable.
/// </summary>
internal interface IChannelStatusFlags
{
    string ChannelName { get; }

    bool IsEnabled { get; set; }

    bool IsOnline { get; }

    bool IsArchived { get; }

    bool IsMotionDetected { get; }

    bool IsAudioOn { get; }
    bool IsAlarmActive { get; }
}
