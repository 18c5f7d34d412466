/*
 * Disposable service contract that lists camera stream info and can refresh it.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

public interface ICameraStreamsProvider : IService, IDisposable
{
    List<CameraStreamsInfo> GetStreamsInfo();

    void Refresh();
}
