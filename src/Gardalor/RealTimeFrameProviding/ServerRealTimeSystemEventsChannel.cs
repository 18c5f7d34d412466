/*
 * Implements the server-side real-time system events channel. Each CoreEvent passed in is wrapped
 * together with an empty Guid and sent through the base class's distribution, with this channel as
 * the sender.
 */
using System;

using Gardalor.Core;
using Gardalor.Events;

using Gardalor.Core;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Сервер байндинга каналов событий в реальном времени
    /// </summary>
    public class ServerRealTimeSystemEventsChannel : RealTimeSystemEventsChannel, IServerRealTimeSystemEventsChannel
    {
        #region RealTimeEventsChannel implementation

        public void DistributeSystemEvent(CoreEvent coreEvent)
        {
            DistributeSystemEvent(this, new NewChannelEventEventArgs(coreEvent, Guid.Empty));
        }

        #endregion

        /// <summary>
        /// The body is empty, so subscription changes cause no action on this channel.
        /// </summary>
        protected override void OnSubscribtionChanged(bool subscribed)
        {

        }
    }
}
