/*
 * Implements the camera streams session as a stub: the list it prepares is always empty,
 * ResetState does nothing, and Dispose drops all event subscribers.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

public class CameraStreamsService : IService, IDisposable, ICameraStreamsSession
{
    public void Dispose()
    {
        StreamsInfoChanged = null;
    }

    public event Action<CameraStreamsInfo> StreamsInfoChanged;

    public List<CameraStreamsInfo> PrepareCameraStreamsList()
    {
        return new List<CameraStreamsInfo>();
    }

    public void ResetState()
    {
    }
}
