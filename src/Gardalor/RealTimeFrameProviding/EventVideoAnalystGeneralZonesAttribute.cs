using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An analyst (by its id) whose general zones an event field names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class EventVideoAnalystGeneralZonesAttribute : Attribute
    {
        public EventVideoAnalystGeneralZonesAttribute(string analystId)
        {
            AnalystId = new Guid(analystId);
        }

        public Guid AnalystId { get; private set; }
    }
}
