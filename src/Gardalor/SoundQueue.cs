/*
 * Frame queue that, once it grows past its maximum size, drops and disposes its oldest frames
 * until only the desired size remains.
 */
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    public class SoundQueue : DataQueue<FrameRef>
    {
        /// <summary>
        /// Target size after a trim; the default of 0 means a trim empties the queue.
        /// </summary>
        private int _desiredSize;

        /// <summary>
        /// Размер звуковой очереди, до которого требуется подрезать ее при _Shrink()
        /// </summary>
        public int DesiredSize
        {
            get {
                return _desiredSize;
            }
            set {
                lock (SyncObj){
                    _desiredSize = value;
                }
            }
        }


        public SoundQueue(int maxItemsSize, int desiredSize = 0, bool needFullDecode = false) : this(maxItemsSize, null, desiredSize, needFullDecode)
        {
        }

        public SoundQueue(int maxItemsSize, string groupName, int desiredSize = 0, bool needFullDecode = false)
            : base(maxItemsSize, groupName, needFullDecode, false)
        {
            _desiredSize = desiredSize;
        }

        ///<summary>
        /// Для звуковой очереди при превышении MaxItemsSize подрезает очередь до DesiredSize
        ///</summary>
        protected override bool _Shrink()
        {
            bool result = false;
            // Nothing happens at or below MaxItemsSize. Example: with maximum 50, desired 10 and
            // 51 items, the 41 oldest frames are removed and disposed, and true is returned.
            if (Items.Count > MaxItemsSize){
                while (Items.Count > _desiredSize){
                    FrameRef item = Items.Dequeue();
                    // Null entries are dequeued without disposal.
                    if (item != null)
                        item.Dispose();
                }
                result = true;
            }
            return result;
        }
    }
}
