/// <summary>
/// Service reporting whether a channel is enabled, online or recording, and returning the channel's
/// schedule item.
/// </summary>
public interface IGuidStatusService : Gardalor.IService {
    bool IsChannelEnabled(System.Guid channelId);
    bool IsChannelOnline(System.Guid channelId);
    bool IsChannelRecording(System.Guid channelId);

    IScheduleItem GetChannelSchedule(System.Guid channelId);
}
