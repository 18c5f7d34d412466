/*
 * Maps camera guids to follower queues. SetFrameQueue registers a queue and replaces any earlier
 * one for that guid. RouteFrame enqueues a frame into the registered queue; when none is
 * registered, it logs a warning and drops the frame.
 */
using System;
using System.Collections.Concurrent;
using Gardalor;
using Gardalor.Frames;

public class FollowerFrameRouter : IService, IFrameRouter
{
    private readonly ConcurrentDictionary<Guid, IQueueWriter<RawFrame>> _followers = new ConcurrentDictionary<Guid, IQueueWriter<RawFrame>>();

    public void RouteFrame(Guid cameraGuid, RawFrame frame)
    {
        if (!_followers.TryGetValue(cameraGuid, out var follower))
        {
            LogHost.LogWarning(string.Format("Not found follower for camera {0} (CACC4126-285A-4EFA-AA83-AEDA65CD8BE4)", cameraGuid));
            return;
        }

        follower.Enqueue(frame) ;
    }

    public void SetFrameQueue(Guid cameraGuid, IQueueWriter<RawFrame> receiver)
    {
        _followers[cameraGuid] = receiver;
    }
}
