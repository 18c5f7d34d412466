/*
 * Base for disposable events that carry a channel id and an event time, both set by the
 * constructor; subclasses must implement Dispose.
 */
using System;

namespace ActiveDirectoryAuthentication
{
    public abstract class TimedEventBase : IDisposable
    {
        public Guid ChannelId;

        public DateTime EventTime;

        public abstract void Dispose();

        protected TimedEventBase(DateTime eventTime, Guid channelId)
        {
            EventTime = eventTime;

            ChannelId = channelId;
        }
    }
}
