using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Разъединение с сервером видеоаналитики.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("09B01BBA-912A-4288-9F47-2E1B1C32B081")]
    public class VideoAnalyticsServerDisconnectedEvent : RawEvent
    {
    }
}
