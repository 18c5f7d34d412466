/*
 * Rejects, returning false, any event whose raw type GUID has a registered description marked
 * EventIsLocal; events of unregistered types are queued normally.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
	public class InfoChannelEventQueue : DataQueue<CoreEvent>
	{
		public InfoChannelEventQueue(int maxItemsSize)
			: base(maxItemsSize, null, false, false)
		{
		}

		protected override bool _TryEnqueue(CoreEvent data)
		{
			EventDescription value;
			if (ApplicationHost.PluginHost.EventDescriptions.TryGetValue(data.RawEvent.GetType().GUID, out value) && value.EventIsLocal)
			{
				return false;
			}
			return base._TryEnqueue(data);
		}
	}
}
