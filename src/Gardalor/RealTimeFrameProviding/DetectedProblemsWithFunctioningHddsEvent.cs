using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The server found problems with the working of its archive disks.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("476FE26A-0D45-4427-8841-3F38C3E72E38")]
    public class DetectedProblemsWithFunctioningHddsEvent : RawEvent
    {
    }
}
