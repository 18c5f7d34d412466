using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event as the server distributes it: the raw event with the channel it came from (or
    /// SystemEventId for server-wide events), who caused it and its category.
    /// </summary>
    [Serializable]
    public class CoreEvent : IArchiveEventWithInitiator
    {
        /// <summary>
        /// The channel id of server-wide events, which belong to no channel.
        /// </summary>
        public static readonly Guid SystemEventId = Guid.Empty;

        public RawEvent RawEvent { get; set; }

        public Guid ChannelId { get; set; }

        public EventCategories EventCategory { get; set; }

        public EventInitiator EventInitiator { get; set; }

        public ChannelState ChannelState { get; set; }

        public static CoreEvent CreateChannelEvent(Guid channelId, RawEvent rawEvent, EventInitiator eventInitiator, EventCategories eventCategory)
        {
            return new CoreEvent
            {
                ChannelId = channelId,
                RawEvent = rawEvent,
                EventInitiator = eventInitiator,
                EventCategory = eventCategory
            };
        }

        public static CoreEvent CreateSystemEvent(RawEvent rawEvent, EventInitiator eventInitiator, EventCategories eventCategory = default(EventCategories))
        {
            return CreateChannelEvent(SystemEventId, rawEvent, eventInitiator, eventCategory);
        }
    }
}
