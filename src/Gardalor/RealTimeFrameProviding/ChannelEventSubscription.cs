/*
 * Serializable pair of a channel id and a set of channel event type flags, both fixed by the
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.RealTimeFrameProviding
{
    [System.Serializable]
    [GardalorSerializable]
    public class ChannelEventSubscription
    {
        [OptionalField] public readonly Guid ChannelId;

        /// <summary>
        /// Marked optional, so serialized data without this field deserializes with the enum's
        /// default value.
        /// </summary>
        [OptionalField] private readonly ChannelEventTypes _channelEventTypes;

        public ChannelEventTypes ChannelEventTypes
        {
            get { return _channelEventTypes; }
        }

        public ChannelEventSubscription(Guid channelId, ChannelEventTypes channelEventTypes)
        {
            this.ChannelId = channelId;
            _channelEventTypes = channelEventTypes;
        }
    }
}
