/*
 * Answers, for a camera Guid, which StreamTypes fill a CameraStreamRole and what settings each
 * stream has. GetAnyStreamTypeByRole returns one type and GetAllStreamTypesByRole returns a list,
 * while GetMulticastPort takes no camera id.
 */
using Gardalor.Core;
using System;
using System.Collections.Generic;

namespace Gardalor.Config.CameraStreams
{
    public interface ICameraStreamSettingsProvider
    {
        StreamTypes                      GetAnyStreamTypeByRole(Guid cameraId, CameraStreamRole streamRole);
        List<StreamTypes>                GetAllStreamTypesByRole(Guid cameraId, CameraStreamRole streamRole);
        List<StreamTypes>                GetEnabledStreamTypes(Guid cameraId);
        CameraStreamSettings             GetStreamSettings(Guid cameraId, StreamTypes streamType);
        int                              GetMulticastPort(StreamTypes streamType);
    }
}
