/*
 * Plain carriers for analysis results: ChannelRecord ties an analyst id and a list of indices to a
 * channel and time, and FrameDetections gathers the regions and rectangles found for one frame.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

internal class ChannelRecord
{
    public Guid ChannelId;
    public DateTime Time;

    private Guid _id;
    public Guid Id
    {
        get { return _id; }
        private set { _id = value; }
    }

    private List<int> _indices;
    public List<int> Indices
    {
        get { return _indices; }
        private set { _indices = value; }
    }

    public ChannelRecord(Guid analystId, List<int> detection, Guid channelId, DateTime time)
    {
        Time = time;
        ChannelId = channelId;
        Id = analystId;
        // The list is kept by reference, so later changes by the caller show through Indices.
        Indices = detection;        
    }
}

internal class FrameDetections
{
	public Guid ChannelId;
	public DateTime Time;
	/// <summary>
	/// Both lists start empty and grow through the Add methods or through the public fields
	/// directly.
	/// </summary>
	public List<MapRegion> Regions = new List<MapRegion>();
    public List<Rect> Rectangles = new List<Rect>();
    public FrameId FrameId;
    
    public FrameDetections(FrameId frameId, DateTime time, Guid channelId)
    {
        Time = time;
        ChannelId = channelId;
        FrameId = frameId;
    }    

    public void AddRegion(MapRegion zone)
    {
        Regions.Add(zone);
    }
    public void AddRectangle(Rect zone)
    {
        Rectangles.Add(zone);
    }
}
