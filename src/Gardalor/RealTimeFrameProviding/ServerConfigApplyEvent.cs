using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A server's configuration was applied.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("E372B8BE-076E-4A3B-B2E8-E6986416CC5F")]
    public class ServerConfigApplyEvent : RawEvent
    {
    }
}
