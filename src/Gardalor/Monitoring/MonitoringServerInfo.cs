/*
 * Immutable description of one server and its cameras. The CameraInfos list is stored by
 * reference, so the caller's later changes to it show through here, and null is accepted.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class MonitoringServerInfo
    {
        public MonitoringServerInfo(string serverName, string serverIp, Guid serverId, List<MonitoringCameraInfo> cameraInfos)
        {
            ServerId = serverId;
            CameraInfos = cameraInfos;
            ServerName = serverName;
            ServerIp = serverIp;
        }
        
        public Guid ServerId { get; }
        public string ServerName { get; }
        public string ServerIp { get; }
        public List<MonitoringCameraInfo> CameraInfos { get; }
    }
}
