using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A user entered archive view.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("1F028069-EBA0-49CF-954D-FB52AC5CE3E6")]
    public class EnterArchiveEvent : RawEvent
    {
    }
}
