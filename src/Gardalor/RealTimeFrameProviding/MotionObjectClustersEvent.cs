using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A cluster of moving objects found in a frame: the saved classifier of the region and its
    /// bounds.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("78A0D7DD-18C2-4746-9ED8-3055F2DFEB2E")]
    public class MotionObjectClustersEvent : VideoEvent
    {
        public MotionObjectClustersEvent(FrameId frameId, DateTime timeStamp, byte[] clusters, Rect bounds) : base(frameId, timeStamp)
        {
            Clusters = clusters;
            Bounds = bounds;
        }

        public byte[] Clusters { get; private set; }

        public Rect Bounds { get; private set; }
    }
}
