using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Special events found in the archive, with the time the searched archive begins at (null when
    /// it is empty).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class FindSpecialEventsResult
    {
        private readonly DateTime? _minArchiveTime;

        private readonly IArchiveEvent[] _events;

        public FindSpecialEventsResult(DateTime? minArchiveTime, IArchiveEvent[] events)
        {
            _minArchiveTime = minArchiveTime;
            _events = events;
        }

        public DateTime? MinArchiveTime
        {
            get { return _minArchiveTime; }
        }

        public IArchiveEvent[] Events
        {
            get { return _events; }
        }
    }
}
