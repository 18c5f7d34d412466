/*
 * Raw event that carries the channel id and acceptor id given to its constructor; in this class
 * only the constructor sets them.
 */
using Gardalor.Events;
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Guid("017D1A16-DE11-4475-B47A-DDC8B2BF00C3")]
    [GardalorSerializable]
    [Serializable]
    public class DoorphoneCallProcessedEvent : RawEvent
    {
        public DoorphoneCallProcessedEvent(Guid channelId, Guid acceptorId)
        {
            ChannelId = channelId;
            AcceptorId = acceptorId;
        }

        public Guid ChannelId { get; private set; }

        public Guid AcceptorId { get; private set; }
    }
}
