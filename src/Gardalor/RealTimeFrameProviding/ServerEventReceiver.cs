/*
 * Channel event receiver that raises core events via FireEvent wrapped in
 * NewChannelEventEventArgs; the one-argument overload passes Guid.Empty as generator id.
 */
using System;

namespace Gardalor.RealTimeFrameProviding {
	public class ServerEventReceiver : EventReceiver        {

		public ServerEventReceiver(Guid channelId) : base(channelId) {
		}


		public void GenerateEvent(CoreEvent coreEvent) {
			GenerateEvent(coreEvent, Guid.Empty);
		}

		public void GenerateEvent(CoreEvent coreEvent, Guid generatorId) {
			FireEvent(new NewChannelEventEventArgs(coreEvent, generatorId));
		}
	}
}
