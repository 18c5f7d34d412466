using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The source (a plugin or analyst, by its id) that raises the event type; permissions are managed by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class EventSourceAttribute : Attribute
    {
        public EventSourceAttribute(string sourceId)
        {
            SourceId = new Guid(sourceId);
        }

        public Guid SourceId { get; private set; }
    }
}
