/*
 * Plain value type for a playback point: time, speed, direction and channel.
 */
using System;

public struct FrameMarker
{
    public DateTime Time;
    public double Speed;
    public bool IsReverse;
    public Guid ChannelId;
}
