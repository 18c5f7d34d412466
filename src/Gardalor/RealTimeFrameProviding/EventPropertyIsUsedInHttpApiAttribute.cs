using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Marks an event property that the HTTP API hands to its clients, under the name given or its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EventPropertyIsUsedInHttpApiAttribute : Attribute
    {
        public EventPropertyIsUsedInHttpApiAttribute(string name = null)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
