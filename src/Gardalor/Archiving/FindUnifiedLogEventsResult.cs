using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Unified log events found in the archive, each with its initiator, and the time the searched
    /// archive begins at (null when it is empty).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class FindUnifiedLogEventsResult
    {
        private readonly DateTime? _minArchiveTime;

        private readonly IArchiveEventWithInitiator[] _eventsWithInitiator;

        public FindUnifiedLogEventsResult(DateTime? minArchiveTime, IArchiveEventWithInitiator[] eventsWithInitiator)
        {
            _minArchiveTime = minArchiveTime;
            _eventsWithInitiator = eventsWithInitiator;
        }

        public DateTime? MinArchiveTime
        {
            get { return _minArchiveTime; }
        }

        public IArchiveEventWithInitiator[] EventsWithInitiator
        {
            get { return _eventsWithInitiator; }
        }
    }
}
