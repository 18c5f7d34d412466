using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A user opened the channel grid in the client.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("9F7776E3-18D4-42EA-9043-181A35F15E4C")]
    public class EnterClientGridEvent : RawEvent
    {
    }
}
