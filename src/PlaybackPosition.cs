using System;

public struct PlaybackPosition
{
    public DateTime Time;
    public double Speed;
    public bool Forward;
    public Guid GroupId;
}
