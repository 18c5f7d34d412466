using System;
using System.Collections.Generic;
using Gardalor.Archiving;

/// <summary>
/// Хранит информацию о треке в окрестности области срабатывания детектора.
/// </summary>
public class TrackingState
{
	public bool IsEnabled;
	public bool IsTracking;
	public List<FramePartLink> FramePartLinks;
}

