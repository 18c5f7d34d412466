#region

using Gardalor.PlatformInvoke.Cuda;

#endregion

/// <summary>
/// Only IsActive is settable; the other flags are read-only here.
/// </summary>
internal interface IChannelSettings
{
    string ChannelName { get; }
    bool IsActive { get; set; }
    bool IsRecordingEnabled { get; }
    bool IsAudioEnabled { get; }
    bool IsPtzEnabled { get; }
    bool IsMotionEnabled { get; }
    bool IsPrimaryStream { get; }
}
