/*
 * Queues video frames together with every frame they depend on. Each incoming video frame is
 * appended, with its own dependencies, to a chain that restarts at each independent frame. The
 * whole chain is then enqueued as one FrameRef, so a consumer receives a dependent frame together
 * with its predecessors. Non-video and null items pass through unchanged.
 */
using System.Collections.Generic;
using System.Linq;

using Gardalor.DecodingSystem;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
	public class OnlyCompleteFramesQueue : DataQueue<FrameRef>
	{
		private readonly Queue<RawFrameWrapper> _prevFrames = new Queue<RawFrameWrapper>();

		public OnlyCompleteFramesQueue(int maxItemsSize, int denyToEnqueueSize = 5000, bool needFullDecode = false)
				: this(maxItemsSize, denyToEnqueueSize, null, needFullDecode)
		{

		}

		public OnlyCompleteFramesQueue(int maxItemsSize, int denyToEnqueueSize, string groupName, bool needFullDecode = false)
				: base(maxItemsSize, denyToEnqueueSize, groupName, needFullDecode, false)
		{
		}

		/// <summary>
		/// Returns the index of the first item at or after fromWhich that has no PrevFrameId, or -1
		/// if there is none.
		/// </summary>
		private int GetIndependentIx(int fromWhich)
		{
			for (int i = fromWhich; i < Items.Count; i++)
			{
				if (!Items.ElementAt(i).FrameWrapper.PrevFrameId.HasValue)
				{
					return i;
				}
			}

			return -1;
		}

		protected override bool _TryEnqueue(FrameRef data)
		{
			if (data != null && data.FrameWrapper != null && data.FrameWrapper.IsVideoFrame())
			{
				if (!data.FrameWrapper.IsDependentFrame())
				{
					// The chain restarts here: consumers of the previous frames are released
					// before the queue is emptied.
					_prevFrames.DelConsumersForIEnumerable();
					_prevFrames.Clear();
				}

				foreach (var frameWrapper in data.FrameWithDepends)
				{
					_prevFrames.Enqueue(frameWrapper);
				}

				RawFrameWrapper[] accumulatedFrames = _prevFrames.ToArray();
				// A chain with broken dependencies is logged to both the general and the
				// DecodingSystem logs, but it is still enqueued.
				if (!accumulatedFrames.IsCorrectDepends())
				{
					LogHost.LogException(new DecodingException(), "Error with dependencies");
					LogHost.GetLogger2("DecodingSystem").LogException(new DecodingException(), "Error with dependencies");
				}
				data = new FrameRef(accumulatedFrames, data.SrcId);
			}
			return base._TryEnqueue(data);
		}

		protected override void _Clear()
		{
			base._Clear();

			// The chain is emptied along with the base queue, so the next frame starts a fresh
			// chain.
			_prevFrames.DelConsumersForIEnumerable();
			_prevFrames.Clear();
		}

		protected override void _Dispose()
		{
			base._Dispose();

			_prevFrames.DelConsumersForIEnumerable();
			_prevFrames.Clear();
		}
	}
}
