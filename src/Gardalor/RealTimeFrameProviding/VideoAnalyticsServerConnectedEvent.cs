/*
 * Raw event reporting a response from the video analytics server, tagged with the camera it
 * concerns.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Получен ответ от сервера видеоаналитики.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("EF92F566-7526-4943-84AB-1BAF4A824E31")]
    public class VideoAnalyticsServerConnectedEvent : RawEvent
    {
        public VideoAnalyticsServerConnectedEvent(Guid cameraId)
        {
            CameraId = cameraId;
        }

        /// <summary>
        /// Only the constructor sets this value, and it is read-only afterwards.
        /// </summary>
        public Guid CameraId { get; }
    }
}
