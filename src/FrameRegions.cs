/*
 * Collects the rectangles found in one frame, tagged with that frame's id, its time and its
 * channel; AddRegion appends to Regions in call order.
 */
using Gardalor.RealTimeFrameProviding;
using System.Collections.Generic;
using System.Windows;

internal class FrameRegions
{
    #region Поля

    public System.Guid ChannelId;

    public System.DateTime Time;

    public FrameId FrameId;

    public List<Rect> Regions = new List<Rect>();

    #endregion // Поля

    public FrameRegions(FrameId frameId, System.DateTime time, System.Guid channelId)
    {
        Time = time;
        ChannelId = channelId;
        FrameId = frameId;
    }

    public void AddRegion(Rect region)
    {
        Regions.Add(region);
    }
}
