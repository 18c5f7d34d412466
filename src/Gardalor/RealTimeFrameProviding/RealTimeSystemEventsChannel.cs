namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Hands the system events (those of no camera) to the subscribers of NewSystemEvent. A
    /// subclass hears when the first subscriber comes and the last one goes.
    /// </summary>
    public abstract class RealTimeSystemEventsChannel : IRealTimeSystemEventsChannel
    {
        private readonly object _lock = new object();
        private NewChannelEventEventHandler _newSystemEvent;

        public event NewChannelEventEventHandler NewSystemEvent
        {
            add
            {
                bool first;
                lock (_lock)
                {
                    first = _newSystemEvent == null;
                    _newSystemEvent += value;
                }
                if (first)
                    OnSubscribtionChanged(true);
            }
            remove
            {
                bool last;
                lock (_lock)
                {
                    bool had = _newSystemEvent != null;
                    _newSystemEvent -= value;
                    last = had && _newSystemEvent == null;
                }
                if (last)
                    OnSubscribtionChanged(false);
            }
        }

        protected void DistributeSystemEvent(object sender, NewChannelEventEventArgs e)
        {
            NewChannelEventEventHandler handler;
            lock (_lock)
                handler = _newSystemEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected abstract void OnSubscribtionChanged(bool subscribed);
    }
}
