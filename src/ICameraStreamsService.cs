using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Defines a service that lists camera streams and can refresh them.
/// </summary>
public interface ICameraStreamsService : IService, IDisposable
{
    List<CameraStreamsInfo> GetCameraStreams();

    void Refresh();
}
