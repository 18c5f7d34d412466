using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Who caused an event. The archive restores initiators without a constructor
    /// (EventInitiatorCompiler), setting these two fields and the subclass's saved fields by
    /// reflection.
    /// </summary>
    [Serializable]
    public abstract class EventInitiator
    {
        public EventInitiatorTypes EventInitiatorType;

        public Guid EventInitiatorId;
    }
}
