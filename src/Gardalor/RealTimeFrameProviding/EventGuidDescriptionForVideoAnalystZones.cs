using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The analyst (by its id) whose zones a Guid field of an event names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventGuidDescriptionForVideoAnalystZones : Attribute
    {
        public EventGuidDescriptionForVideoAnalystZones(string analystId)
        {
            AnalystId = new Guid(analystId);
        }

        public Guid AnalystId { get; private set; }
    }
}
