/*
 * Base for per-channel event sources. It holds the channel id, an active flag and a
 * ChannelEventTypes filter, and raises NewEvent only while started. The base Start and Stop just
 * toggle the flag. The filter is stored here but applied only by whatever code reads
 * ReceivingChannelEventTypes.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    public abstract class EventReceiver
    {
        public Guid ChannelId
        {
            get { return _channelId; }
        }
        private readonly Guid _channelId;

        public bool Active
        {
            get { return _active; }
        }
        /// <summary>
        /// Starts false, so FireEvent drops everything until Start is called.
        /// </summary>
        private bool _active = false;

        public ChannelEventTypes ReceivingChannelEventTypes
        {
            get { return _receivingChannelEventTypes; }
        }
        private ChannelEventTypes _receivingChannelEventTypes = ChannelEventTypes.All;

        protected EventReceiver(Guid channelId)
        {
            _channelId = channelId;
        }

        public virtual void ApplyChannelEventTypes(ChannelEventTypes receivingChannelEventTypes)
        {
            _receivingChannelEventTypes = receivingChannelEventTypes;
        }

        public virtual void Start()
        {
            _active = true;
        }

        public virtual void Stop()
        {
            _active = false;
        }

        public event NewChannelEventEventHandler NewEvent;
        public void FireEvent(NewChannelEventEventArgs e)
        {
            // Events fired while inactive are discarded, not queued.
            if (_active)
            {
                // Copies the delegate so a handler removed between the null check and the call
                // cannot cause a null invocation.
                NewChannelEventEventHandler ev = NewEvent;
                if (ev != null)
                    ev(this, e);
            }
        }
    }
}
