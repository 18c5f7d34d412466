/*
 * Holds the rectangles marked on one frame, identified by frame id, timestamp and channel. The
 * list is created at declaration, so AddRegion works right after construction.
 */
using System;
using Gardalor.RealTimeFrameProviding;

namespace ActiveDirectoryAuthentication
{
    internal class FrameRegions
    {
        public Guid channelId;
        public DateTime timestamp;
        public FrameId frameId;
        /// <summary>
        /// Навешенные события на кадре
        /// </summary>
        public System.Collections.Generic.List<System.Windows.Rect> regions = new System.Collections.Generic.List<System.Windows.Rect>();

        public FrameRegions(FrameId id, DateTime time, Guid cameraGid)
        {
            timestamp = time;
            // The camera guid passed in is stored as the channel id.
            channelId = cameraGid;
            frameId = id;
        }

        public void AddRegion(System.Windows.Rect rect)
        {
            regions.Add(rect);
        }
    }
}
