using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A user saved a frame from a viewer cell.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("A490BA77-0222-445C-B214-585AC36A1D96")]
    public class FrameSavedFromCellEvent : RawEvent
    {
    }
}
