/*
 * Bounded multiplexed-frame queue that shrinks only by dropping head frames up to an independent
 * frame, meaning one whose wrapper has no PrevFrameId.
 */
using System;
using System.Linq;

namespace Gardalor.ClientServer
{
	public class DependentMultiplexedFrameQueue : DataQueue<MultiplexedFrame>
	{
		public DependentMultiplexedFrameQueue(Int32 maxItemsSize, Int32 denyToEnqueueSize = 5000, Boolean needFullDecode = false) 
			: this(maxItemsSize, denyToEnqueueSize, null, needFullDecode) {	}

		public DependentMultiplexedFrameQueue(Int32 maxItemsSize, Int32 denyToEnqueueSize, String groupName, Boolean needFullDecode = false)
			: base(maxItemsSize, denyToEnqueueSize, groupName, needFullDecode)	
		{
		}

		Int32 GetIndependentIx(Int32 fromWhich)
		{
			for (Int32 i = fromWhich; i < this.Items.Count; i++)
			{
				if (this.Items.ElementAt(i).FrameWrapper.PrevFrameId==null)
				{
					return i;
				}
			}
			return -1;
		}

		protected override bool _Shrink()
		{
			Boolean shrinked = false;
			for (Int32 i = GetIndependentIx(0); this.Items.Count > MaxItemsSize && i >= 0; i = GetIndependentIx(0))
			{
				if (i == 0)
				{
					// If the head is the only independent frame, the loop stops and the queue may
					// stay above MaxItemsSize.
					if (GetIndependentIx(1) == -1)
					{
						break; 
					}
					else
					{
						this.Items.Dequeue().Dispose();
						shrinked = true;
					}
				}
				else
				{
					for (Int32 j = 0; j < i; j++)
					{
						this.Items.Dequeue().Dispose();
						shrinked = true;
					}
				}
			}
			return shrinked;
		}
	}
}
