using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The localization key of a saved event field's column name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventFieldLocalizedName : Attribute
    {
        public EventFieldLocalizedName(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
