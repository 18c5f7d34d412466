/*
 * A channel name and channel flags; only IsActive can be set, and every other member is read-only.
 */
#region


#endregion

public interface IChannelSettings
{
    string ChannelName { get; }
    bool IsActive { get; set; }
    bool IsRecordingEnabled { get; }
    bool IsAudioEnabled { get; }
    bool IsPtzEnabled { get; }
    bool IsMotionEnabled { get; }
    bool IsPrimaryStream { get; }
}
