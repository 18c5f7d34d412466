using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Marks a saved event field that older records may lack: reading goes on without it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventFieldIsOptionalForReading : Attribute
    {
    }
}
