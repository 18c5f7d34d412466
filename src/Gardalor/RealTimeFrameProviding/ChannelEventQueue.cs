/*
 * A bounded event queue whose trimming step drops surplus events from the head but puts certain
 * connection and PTZ state events back at the tail, so they survive thinning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.RealTimeFrameProviding
{
    public class ChannelEventQueue : DataQueue<CoreEvent>
    {
		public ChannelEventQueue(int maxItemsSize, bool needFullDecode = false)
			: base(maxItemsSize, needFullDecode, false)
		{
		}

		protected override bool _Shrink()
		{
			bool shrinked = false;
			if (Items.Count > MaxItemsSize)
			{
				List<CoreEvent> eventsFoReturn = new List<CoreEvent>();
				// Dequeues from the head until the count is at most MaxItemsSize; null entries are
				// discarded.
				while (Items.Count > MaxItemsSize)
				{
					CoreEvent e = Items.Dequeue();

					if (e == null)
						continue;

					RawEvent re = e.RawEvent;
					if (re is DeviceNoDataConnectionEvent || 
						re is NoInfoChannelConnection ||
						re is EstablishedInfoChannelConnectionEvent ||
						re is PtzPresetRefreshEvent ||
						re is PtzCapabilitiesEvent ||
						re is PtzTourStateEvent ||
						re is ClientLimitExceededEvent)
					{
						// At most 100 of these events are kept per trim; further ones are logged
						// and dropped.
						if (eventsFoReturn.Count < 100)
						{
							eventsFoReturn.Add(e);
						}
						else
							LogHost.LogDebugMessage("It was found that the thinning of the channel events cannot be performed correctly");
					}
				}

				// Re-enqueued after the remaining newer items, so the count can end above
				// MaxItemsSize. For example, max 10 with 15 items, 2 of them kept: 5 are dequeued
				// and 2 re-added, leaving 12.
				foreach (CoreEvent e in eventsFoReturn)
				{
					Items.Enqueue(e);
				}

				shrinked = true;
			}
			return shrinked;
		}
	}
}
