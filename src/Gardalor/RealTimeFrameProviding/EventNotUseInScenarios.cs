using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Keeps an event type out of the scenario editor's triggers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventNotUseInScenarios : Attribute
    {
    }
}
