using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Marks an event field that the HTTP API hands to its clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventFieldIsUsedInHttpApiAttribute : Attribute
    {
    }
}
