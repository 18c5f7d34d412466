using System;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Turns the ids an event holds into names for its text in the unified log.
    /// </summary>
    public interface IToStringConverter
    {
        bool TryConvertToEventName(Guid eventId, out string result);

        bool TryConvertToChannelStreamTypeName(ChannelStreamTypes channelStreamType, out string result);

        bool TryConvertToVideoAnalystZoneNameWithPredifiendChannelId(Guid videoAnalystZoneId, out string zoneName);
    }
}
