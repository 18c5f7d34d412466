using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The server's live channels, by channel id, and notice of channels coming and going.
    /// </summary>
    public interface IRtChannelsProvider
    {
        event Action<Guid> RtChannelAdded;

        event Action<Guid> RtChannelRemoving;

        RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);

        bool IsRealTimeCameraChannelExist(Guid channelId);

        IEnumerable<RealTimeCameraChannel> GetAllRealTimeCameraChannels();
    }
}
