using System;

namespace Gardalor.Events.Dto
{
    /// <summary>
    /// Base of the event DTOs; each DTO carries the name of the event it was made from, so a reader
    /// knows which DTO it holds.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public abstract class EventDtoBase
    {
        private readonly string _eventType;

        protected EventDtoBase(string eventType)
        {
            _eventType = eventType;
        }

        public string EventType
        {
            get { return _eventType; }
        }
    }
}
