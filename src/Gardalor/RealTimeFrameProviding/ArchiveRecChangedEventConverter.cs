/*
 * Converts an ArchiveRecChangedEvent into a serializable DTO that carries only its recording
 * state, under the event name "ArchiveRecChangedEvent".
 */
using System;
using Gardalor.Events.Dto;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.RealTimeFrameProviding
{
    public class ArchiveRecChangedEventConverter : IEventToDtoConverter
    {
        /// <inheritdoc/>
        public EventDtoBase Convert(RawEvent rawEvent)
        {
            var specificEvent = rawEvent as ArchiveRecChangedEvent;

            // Any other event type, or a null event, fails the as-cast and raises
            // UnsupportedEventException.
            if (specificEvent == null)
                throw new UnsupportedEventException();

            var dto = new ArchiveRecChangedEventDto()
            {
                IsRecording = specificEvent.ArchiveRecState
            };

            return dto;
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ArchiveRecChangedEventDto : EventDtoBase
    {
        public ArchiveRecChangedEventDto() : base("ArchiveRecChangedEvent")
        {

        }

        /// <summary>
        /// Convert fills this from ArchiveRecState.
        /// </summary>
        public bool IsRecording { get; set; }
    }
}
