/*
 * A bounded FrameRef queue whose trimming only cuts the head at frames whose
 * FrameWrapper.PrevFrameId is null, here called independent. When an independent frame is at the
 * head, it is removed only if another independent frame follows it; otherwise trimming stops and
 * the queue may stay over MaxItemsSize. Callers can also cut the queue up to the first frame that
 * passes a condition, and can look at the head; both take SyncObj like the base members.
 */
using System;
using System.Linq;
using Gardalor.Events;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    public class DependentFrameQueue : DataQueue<FrameRef>
    {
        public DependentFrameQueue(int maxItemsSize, int denyToEnqueueSize = 5000, bool needFullDecode = false)
            : this(maxItemsSize, denyToEnqueueSize, null, needFullDecode)
        {
        }

        public DependentFrameQueue(int maxItemsSize, int denyToEnqueueSize, string groupName, bool needFullDecode = false)
            : base(maxItemsSize, denyToEnqueueSize, groupName, needFullDecode)
        { }

        private int GetIndependentIx(int fromWhich)
        {
            // ElementAt walks the queue from the head each time, and the method returns -1 when no
            // frame from fromWhich onward has a null PrevFrameId.
            for (int ix = fromWhich; ix < Items.Count; ix++)
            {
                if (Items.ElementAt(ix).FrameWrapper.PrevFrameId == null)
                    return ix;
            }
            return -1;
        }

        protected override bool _Shrink()
        {
            bool cleared = false;
            for (int independentFrameIx = GetIndependentIx(0); Items.Count > MaxItemsSize && independentFrameIx >= 0; independentFrameIx = GetIndependentIx(0))
            {
                if (independentFrameIx == 0)
                {
                    if (GetIndependentIx(1) == -1)//Если нет более ни одного Independent кадра - больше не дропаем и выходим
                        break;
                    Items.Dequeue().Dispose();
                    cleared = true;
                }
                else
                {
                    for (int k = 0; k < independentFrameIx; k++)
                    {
                        Items.Dequeue().Dispose();
                        cleared = true;
                    }
                }
            }

            return cleared;
        }

        public void Shrink(Func<FrameRef, bool> framesToLeaveCondition)
        {
            // Finds the first frame that IsDependentFrame reports as independent and that the
            // condition keeps, then disposes everything before it; if no frame qualifies, the
            // whole queue is cleared.
            lock (SyncObj)
            {
                if (Items.Count < 1)
                    return;
                Func<FrameRef, bool> lastIndepFrameCondition = fr => !fr.FrameWrapper.IsDependentFrame() && framesToLeaveCondition(fr);
                var frameToStart = Items.FirstOrDefault(fr => lastIndepFrameCondition(fr));

                if (frameToStart == null)
                {
                    // Clear takes SyncObj again, which Monitor allows on the thread that already
                    // holds it.
                    Clear();
                    return;
                }
                // The Count > 1 check keeps at least one frame in the queue.
                while (Items.Peek() != frameToStart && Items.Count > 1)
                    Items.Dequeue().Dispose();
            }
        }

        public FrameRef Peek()
        {
            lock (SyncObj)
            {
                // Returns the head without removing it, or null when the queue is empty.
                return Items.Count >= 1 ? Items.Peek() : null;
            }
        }
    }
}
