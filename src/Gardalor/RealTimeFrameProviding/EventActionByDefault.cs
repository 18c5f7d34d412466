using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Base of the marks that name what the server does with an event type by default; PluginHost keeps them as the event's ActionsByDefault.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class EventActionByDefault : Attribute
    {
    }
}
