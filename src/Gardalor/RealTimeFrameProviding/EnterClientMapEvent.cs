using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A user opened the map in the client.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("96296C35-81ED-4051-B0E5-D6ED9A0CD4F6")]
    public class EnterClientMapEvent : RawEvent
    {
    }
}
