using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Marks an event type that is handed on as ONVIF events, under the topics given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventIsUsedInOnvifAttribute : Attribute
    {
        public EventIsUsedInOnvifAttribute(params string[] topics)
        {
            Topics = topics;
        }

        public string[] Topics { get; private set; }
    }
}
