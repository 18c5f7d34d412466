using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The enum whose values an int field of an event holds (a bit mask if the enum has Flags).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventEnumDescriptionForIntField : Attribute
    {
        public EventEnumDescriptionForIntField(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType { get; private set; }
    }
}
