using System;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Gardalor.Tests
{
	public class EventTests
	{
		static CoreEvent Event(Guid channel, RawEvent raw)
		{
			return CoreEvent.CreateChannelEvent(channel, raw, SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.None);
		}

		[Fact]
		public void ServerEventsReachTheChannelQueuesOnlyWhileEventsAreProcessed()
		{
			var channelId = Guid.NewGuid();
			var receiver = new ServerEventReceiver(channelId);
			var channel = new RealTimeCameraChannel(false) { ChannelId = channelId, EventReceiver = receiver };
			var queue = new ChannelEventQueue(10);
			channel.AttachEventQueue(Guid.NewGuid(), queue);

			receiver.GenerateEvent(Event(channelId, new StateRefreshEvent()));
			Assert.Equal(0, queue.Count);

			channel.StartEventsProcessing();
			var generated = Event(channelId, new StateRefreshEvent());
			receiver.GenerateEvent(generated);
			Assert.Same(generated, queue.Dequeue(1000));

			channel.StopEventsProcessing();
			receiver.GenerateEvent(Event(channelId, new StateRefreshEvent()));
			Assert.Equal(0, queue.Count);
		}

		[Fact]
		public void FullEventQueueDropsTheOldestEventsButKeepsConnectionEvents()
		{
			var channelId = Guid.NewGuid();
			var queue = new ChannelEventQueue(2);
			var lost = Event(channelId, new DeviceNoDataConnectionEvent());
			var first = Event(channelId, new StateRefreshEvent());
			var second = Event(channelId, new StateRefreshEvent());
			var third = Event(channelId, new StateRefreshEvent());
			queue.Enqueue(lost);
			queue.Enqueue(first);
			queue.Enqueue(second);
			queue.Enqueue(third);

			Assert.Same(lost, queue.Dequeue(100));
			Assert.Same(third, queue.Dequeue(100));
			Assert.Equal(0, queue.Count);
			Assert.True(queue.Overload);
		}
	}
}
