using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A new alarm was raised.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("17369DBA-C4E3-4BC0-B61B-51E087443785")]
    public class NewAlarmEvent : RawEvent
    {
    }
}
