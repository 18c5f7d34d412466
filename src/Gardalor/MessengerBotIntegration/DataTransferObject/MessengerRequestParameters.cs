/*
 * Parameters for a messenger request: the target channel id and a frame time.
 */
using System;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class MessengerRequestParameters
    {
        public Guid ChannelId { get; set; }

        public DateTime FrameTime { get; set; }
    }
}
