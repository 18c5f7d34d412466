/*
 * Implements the camera streams source with no data: an empty list, a no-op refresh, and an event
 * that is never raised.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

public class NullCameraStreamsSource : IService, IDisposable, ICameraStreamsSource
{
	public event Action<CameraStreamsInfo> StreamsChanged;

	public List<CameraStreamsInfo> GetCameraStreams()
	{
		return new List<CameraStreamsInfo>();
	}

	public void RefreshStreams()
	{
	}

	public void Dispose()
	{
		StreamsChanged = null;
	}
}
