/*
 * Routes raw frames to per-camera queues keyed by camera id; a queue attached for an id receives
 * every later PushRawFrame for that id.
 */
using System;
using System.Collections.Concurrent;

using Gardalor;
using Gardalor.Frames;

public class VideoFrameReceiver : IService, IRawFrameSink
{
	private readonly ConcurrentDictionary<Guid, IQueueWriter<RawFrame>> _cameraFrames =
		new ConcurrentDictionary<Guid, IQueueWriter<RawFrame>>();

	public void PushRawFrame(Guid cameraId, RawFrame frame)
	{
		// Frames for a camera with no attached queue are dropped after logging.
		if (!_cameraFrames.TryGetValue(cameraId, out IQueueWriter<RawFrame> queue))
		{
			ErrorLogger.LogError($"Не найден подписчик для камеры {cameraId} (CACC4126-285A-4EFA-AA83-AEDA65CD8BE4)");
			return;
		}

		queue.Enqueue(frame);
	}

	public void AttachFrameQueue(Guid cameraId, IQueueWriter<RawFrame> queue)
	{
		// Assigning through the indexer replaces any queue already attached for the same camera.
		_cameraFrames[cameraId] = queue;
	}
}
