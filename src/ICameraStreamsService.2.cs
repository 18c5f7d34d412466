/*
 * Disposable service that lists camera stream information and offers a Refresh operation.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

public interface ICameraStreamsService : IService, IDisposable
{
    List<CameraStreamsInfo> GetCameraStreams();

    void Refresh();
}
