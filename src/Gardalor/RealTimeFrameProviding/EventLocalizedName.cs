using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The localization key of an event type's name; PluginHost translates it when it registers
    /// the type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventLocalizedName : Attribute
    {
        public EventLocalizedName(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
