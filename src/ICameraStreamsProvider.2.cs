/*
 * Disposable service that lists stream info for each camera and can reconnect.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

public interface ICameraStreamsProvider : IService, IDisposable
{
    List<CameraStreamsInfo> GetCameraStreams();

    void Reconnect();
}
