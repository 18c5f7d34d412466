using Gardalor.ClientServer.Interfaces;
using System;


namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Команда, запрашиваемая устройствами<br/>
    /// 1 - при запуске, если устройство предполагает, что ему может понадобиться дополнительная пропускная способность на медиа потоке 
    /// (например требуются несколько записей за раз - скачивание нескольких частей ролика)<br/>
    /// 2 - при разрыве подключения, когда необходимо освободить темпорарный запрос пропускной полосы<br/>
    /// 3 - по истечению времени запроса темпорарной пропускной полосы<br/>
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class LimitArchiveRecordRateCommand : ChannelCommand
    {
        /// <summary>
        /// Конструктор класса LimitArchiveRecordRateCommand.
        /// </summary>
        public LimitArchiveRecordRateCommand(Guid channelId, RecordInitiatorTypes initiator, int timeIntervalMs, bool isLimited)
            : base(channelId)
        {
            // The values are stored as given. Their meaning, limit or release and the temporary
            // bandwidth timeout, is applied by the archive controller.
            TimeIntervalMs = timeIntervalMs;
            IsArchiveRateLimited = isLimited;
            Initiator = initiator;
        }

        /// <summary>
        /// Тип инициатора команды.
        /// </summary>
        public RecordInitiatorTypes Initiator { get; private set; }
        /// <summary>
        /// Таймаут темпорарной пропускной способности в мили секундах.
        /// </summary>
        public int TimeIntervalMs { get; private set; }
        /// <summary>
        /// Состояние пропускной состоспособность.
        /// </summary>
        public bool IsArchiveRateLimited { get; private set; }
    }
}
