using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An alarm ended without being accepted.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("B00E4EA3-3ACA-4F56-A2C9-7345F344E154")]
    public class LostAlarmEvent : RawEvent
    {
    }
}
