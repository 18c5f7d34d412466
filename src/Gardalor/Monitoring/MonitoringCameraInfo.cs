/*
 * Immutable id, name and IP of one camera, set only through the constructor; MonitoringServerInfo
 * holds lists of these.
 */
using System;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class MonitoringCameraInfo
    {
        public MonitoringCameraInfo(string cameraName, string cameraIp, Guid cameraId)
        {
            CameraId = cameraId;
            CameraName = cameraName;
            CameraIp = cameraIp;
        }

        public Guid CameraId { get; }
        public string CameraName { get; }
        public string CameraIp { get; }

    }
}
