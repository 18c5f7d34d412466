/*
 * Buffers binary frames in one queue per channel id until a consumer takes them. AddFrame files
 * each frame under its header's channel id, and GetFrameOrDefault takes the next frame for an id.
 * RemoveCamera drops the queue for an id and disposes it.
 */
using System;
using System.Collections.Concurrent;
using Gardalor;
using Gardalor.CloudProviding;

internal class BinaryFrameCache : IService, IExternalBinaryFramesProvider
{
    private readonly ConcurrentDictionary<Guid, DataQueue<IBinaryFrame>> _frameQueues = new ConcurrentDictionary<Guid, DataQueue<IBinaryFrame>>();

    public void AddFrame(IBinaryFrame binaryFrame)
    {
        Guid channelId = binaryFrame.BinaryFrameHeader.ChannelId;
        _frameQueues.GetOrAdd(channelId, new DataQueue<IBinaryFrame>(25, false, false)).Enqueue(binaryFrame);
    }

    public void RemoveCamera(Guid cameraId)
    {
        // The key here is the same Guid that AddFrame took from the frame header's ChannelId, so
        // camera ids and channel ids share one key space.
        if (_frameQueues.TryRemove(cameraId, out DataQueue<IBinaryFrame> queue))
            queue.Dispose();
    }

    public IBinaryFrame GetFrameOrDefault(Guid cameraId)
    {
        // An id with no queue returns null at once. A known id waits in Dequeue with the argument
        // 500.
        if (!_frameQueues.TryGetValue(cameraId, out DataQueue<IBinaryFrame> queue))
            return null;

        return queue.Dequeue(500);
    }
}
