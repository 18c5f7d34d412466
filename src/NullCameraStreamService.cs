/*
 * Stands in for a camera streams provider that has no data: GetCameraStreams always returns a new
 * empty list, and Reconnect does nothing. Handlers are kept but never invoked, and Dispose drops
 * them.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using log4net;

public class NullCameraStreamService : IService, IDisposable, ICameraStreamsProvider
{
    private event Action<CameraStreamsInfo> _streamsChanged;

    public void Dispose()
    {
        _streamsChanged = null;
    }

    public void AddStreamsChangedHandler(Action<CameraStreamsInfo> handler)
    {
        _streamsChanged += handler;
    }

    public void RemoveStreamsChangedHandler(Action<CameraStreamsInfo> handler)
    {
        _streamsChanged -= handler;
    }

    public List<CameraStreamsInfo> GetCameraStreams()
    {
        return new List<CameraStreamsInfo>();
    }

    public void Reconnect()
    {
    }
}
