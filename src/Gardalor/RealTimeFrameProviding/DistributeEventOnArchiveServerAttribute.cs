using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Whether an event type is handed on to the archive server, and whether as an alarm there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DistributeEventOnArchiveServerAttribute : Attribute
    {
        public DistributeEventOnArchiveServerAttribute(bool distribute, bool asAlarm)
        {
            Distribute = distribute;
            AsAlarm = asAlarm;
        }

        public bool Distribute { get; private set; }

        public bool AsAlarm { get; private set; }
    }
}
