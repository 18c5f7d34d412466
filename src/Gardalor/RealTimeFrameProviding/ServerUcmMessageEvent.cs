using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Carries no data; used as a bare signal on the server, as ServerFcmMessageEvent is.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("32639688-4C49-4A7E-9314-1E25BAFE51B8")]
    public class ServerUcmMessageEvent : RawEvent
    {
    }
}
