/*
 * Buffers incoming binary frames in one queue per camera, keyed by the channel id in each frame's
 * header, so that a reader can pull frames for a given camera.
 */
using System;
using System.Collections.Concurrent;
using Gardalor;
using Gardalor.CloudProviding;

internal class ExternalFrameProvider : IService, IExternalBinaryFramesProvider
{
    private readonly
        ConcurrentDictionary<Guid, DataQueue<IBinaryFrame>>
        _cameraQueues =
            new ConcurrentDictionary<Guid, DataQueue<IBinaryFrame>>();

    public void AddFrame(IBinaryFrame binaryFrame)
    {
        Guid cameraId = binaryFrame.BinaryFrameHeader.ChannelId;
        _cameraQueues
            .GetOrAdd(cameraId, new DataQueue<IBinaryFrame>(25, false, false))
            .Enqueue(binaryFrame);
    }

    public void RemoveCamera(Guid cameraId)
    {
        // The queue is disposed once removed; a later frame for the same camera starts a new
        // queue.
        if (_cameraQueues.TryRemove(cameraId, out DataQueue<IBinaryFrame> removedQueue))
        {
            removedQueue.Dispose();
        }
    }

    public IBinaryFrame GetFrameOrDefault(Guid cameraId)
    {
        if (!_cameraQueues.TryGetValue(cameraId, out DataQueue<IBinaryFrame> queue))
        {
            // A camera that has no queue yet yields null.
            return null;
        }

        return queue.Dequeue(500);
    }
}
