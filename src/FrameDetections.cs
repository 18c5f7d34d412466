/*
 * Holds the detections found in one frame of a channel: its id, time, objects and regions. The
 * lists are created once and only appended to, while the other fields stay public and writable.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

internal class FrameDetections
{
    #region Public properties
    public Guid ChannelId;

    public DateTime Time;

    public readonly List<DetectedObject> Objects = new List<DetectedObject>();

    public readonly List<Rect> Regions = new List<Rect>();

    public FrameId FrameId;
    #endregion

    #region Public methods
    public FrameDetections(FrameId frameId, DateTime time, Guid channelId)
    {
        Time = time;
        ChannelId = channelId;
        FrameId = frameId;
    }

    public void AddObject(DetectedObject data)
    {
        Objects.Add(data);
    }

    public void AddRegion(Rect data)
    {
        Regions.Add(data);
    }
    #endregion
}
