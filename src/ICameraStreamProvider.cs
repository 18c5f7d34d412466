/*
 * Disposable service that lists camera stream information and can refresh it.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

public interface ICameraStreamProvider : IService, IDisposable
{
    List<CameraStreamsInfo> GetCameraStreams();
    void Refresh();
}
