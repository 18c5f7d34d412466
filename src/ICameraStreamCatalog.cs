/*
 * Service returning per-camera stream info, with a separate parameterless refresh call.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using System;

public interface ICameraStreamCatalog : Gardalor.IService, IDisposable
{
    List<CameraStreamsInfo> GetCameraStreams();

    void RefreshCameraStreams();
}
