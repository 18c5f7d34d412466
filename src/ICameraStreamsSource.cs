using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Gives the streams of the cameras and tells when they change.
/// </summary>
public interface ICameraStreamsSource : IService, IDisposable
{
    event Action<CameraStreamsInfo> StreamsChanged;

    List<CameraStreamsInfo> GetCameraStreams();

    void RefreshStreams();
}
