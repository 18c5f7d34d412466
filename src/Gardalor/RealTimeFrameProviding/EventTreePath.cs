using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The localization keys of the branches under which an event type stands in the event tree,
    /// from the root down.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventTreePath : Attribute
    {
        public EventTreePath(params string[] subClassNames)
        {
            SubClassNames = subClassNames;
        }

        public string[] SubClassNames { get; private set; }
    }
}
