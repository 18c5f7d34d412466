/*
 * Implements the camera-streams service with no live data: the event is never raised,
 * GetCameraStreams returns a new empty list each call, and Refresh does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using Gardalor;
using Gardalor.ClientServer;

public class CameraStreamsService : IService, IDisposable, ICameraStreamsService
{
#pragma warning disable 0067
    public event Action<CameraStreamsInfo> CameraStreamsInfoReceived;
#pragma warning restore 0067

    public void Dispose()
    {
        // Dropping subscribers releases the handlers' references.
        CameraStreamsInfoReceived = null;
    }

    public List<CameraStreamsInfo> GetCameraStreams()
    {
        return new List<CameraStreamsInfo>();
    }

    public void Refresh()
    {

    }
}
