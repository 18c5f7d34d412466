/*
 * Fans frames out to subscriber queues that are keyed by subscription id, and holds them in a
 * temporary queue while no subscriber is attached. Enqueue, AttachFrameQueue, DetachFrameQueue and
 * Dispose all lock on the subscriber dictionary, so the buffer and the subscriber set always
 * change together. When a queue attaches, it is handed copies of the frames held in the buffer,
 * and the held items are disposed.
 */
using System;
using System.Collections.Generic;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Провайдер RAW- кадров.
    /// </summary>
    public class ArchiveRawFramesProvider : IRawFramesProvider, IDisposable
    {
        public Guid SourceId { get; }

        public ArchiveRawFramesProvider(Guid sourceId)
        {
            SourceId = sourceId;
        }

        /// <summary>
        /// Добавление кадра в очереди.
        /// </summary>
        /// <param name="frameRef"></param>
        public void Enqueue(FrameRef frameRef)
        {
            // Queues receive GetCopy() results, one per subscriber, rather than frameRef itself.
            lock (_queuesMap)
            {
                // With no subscribers the frame goes only to the temporary queue. Otherwise it
                // goes to every attached queue and never to the temporary one.
                if (_queuesMap.Count == 0)
                {
                    _tmpQueue.Enqueue(frameRef.GetCopy());
                }
                else
                {
                    foreach (var kvpair in _queuesMap)
                    {
                        kvpair.Value.Enqueue(frameRef.GetCopy());
                    }
                }
            }
        }
        
        /// <summary>
        /// Присоединяет очередь.
        /// </summary>
        /// <param name="channelStreamType"></param>
        /// <param name="subscrId"></param>
        /// <param name="queue"></param>
        public void AttachFrameQueue(ChannelStreamTypes channelStreamType, Guid subscrId, IQueueWriter<FrameRef> queue)
        {
            lock (_queuesMap)
            {
                // Assigning through the indexer replaces any queue already registered under the
                // same subscrId, instead of throwing as Add would.
                _queuesMap[subscrId] = queue;
                // Only the newly attached queue receives the frames that were held while nobody
                // was subscribed. Each dequeued item is disposed by the using block after its copy
                // has been enqueued.
                while (_tmpQueue.Count > 0)
                {
                    using (var item = _tmpQueue.Dequeue())
                    {
                        queue.Enqueue(item.GetCopy());
                    }
                }
            }
        }

        /// <summary>
        /// Отсоединяет очередь.
        /// </summary>
        /// <param name="channelStreamType"></param>
        /// <param name="subscrId"></param>
        public void DetachFrameQueue(ChannelStreamTypes channelStreamType, Guid subscrId)
        {
            lock (_queuesMap)
            {
                // Removing an unknown subscrId does nothing. Once the last queue is removed,
                // Enqueue starts filling the temporary queue again.
                _queuesMap.Remove(subscrId);
            }
        }

        /// <summary>
        /// Список очередей, получающих видимое медиаизображение
        /// </summary>
        private readonly Dictionary<Guid, IQueueWriter<FrameRef>> _queuesMap =
            new Dictionary<Guid, IQueueWriter<FrameRef>>();

        /// <summary>
        /// Временная очередь для сохранения кадров при отсутствии подписчиков.
        /// </summary>
        private readonly DependentFrameQueue _tmpQueue = new DependentFrameQueue(
            50,
            50 * 100,
            false);

        public void Dispose()
        {
            lock (_queuesMap)
            {
                // Both collections are emptied under the same lock, so no Enqueue can slip in
                // between the two steps.
                _queuesMap.Clear();
                _tmpQueue.Clear();
            }
        }
    }
}
