using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Events.Dto
{
    /// <summary>
    /// Turns one kind of event into the DTO that is sent to clients in its place; the plugin host
    /// keeps one converter per event type.
    /// </summary>
    public interface IEventToDtoConverter
    {
        EventDtoBase Convert(RawEvent rawEvent);
    }
}
