/*
 * Carries one frame's bytes together with its time, a system token and a request id.
 */
using System;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class FrameWithSystemToken
    {
        public Guid SystemToken { get; set; }
        public Guid RequestId { get; set; }
        public DateTime FrameTime { get; set; }
        public byte[] Frame { get; set; }
    }
}
