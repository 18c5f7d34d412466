using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Marks an event field that is handed on with the event's ONVIF message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventFieldIsUsedInOnvif : Attribute
    {
    }
}
