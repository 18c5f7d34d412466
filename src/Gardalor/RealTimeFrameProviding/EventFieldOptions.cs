using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// How a saved event field is compared in scenarios, and the value it takes when none is set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventFieldOptions : Attribute
    {
        public bool OnlyExactEqualityComparer { get; set; }

        public object DefaultValue { get; set; }
    }
}
