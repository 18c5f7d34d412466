/*
 * Raw event reporting a lost connection to the video analytics server, identified by camera id. It
 * has the same shape as VideoAnalyticsServerConnectedEvent.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Потеряно соединение с сервером видеоаналитики.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("79411AF3-D057-4DBB-86CF-E6DB47B06CB7")]
    public class VideoAnalyticsServerConnectionLostEvent : RawEvent
    {
        public VideoAnalyticsServerConnectionLostEvent(Guid cameraId)
        {
            CameraId = cameraId;
        }

        public Guid CameraId { get; }
    }
}
