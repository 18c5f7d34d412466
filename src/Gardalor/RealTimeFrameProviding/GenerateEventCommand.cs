using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Команда генерации события на канале: сервер передает событие приемнику событий канала.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class GenerateEventCommand : ChannelCommand
    {
        public GenerateEventCommand(Guid channelId, RawEvent rawEvent)
            : base(channelId)
        {
            RawEvent = rawEvent;
        }

        /// <summary>
        /// Событие, которое генерируется на канале.
        /// </summary>
        public RawEvent RawEvent { get; private set; }
    }
}
