using Gardalor.ClientServer.Interfaces;
using System;
using System.Runtime.Serialization;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Команда, запрашиваемая управляющим устройством при переключении в режим просмотра записей с одновременным просмотром
    /// одной камеры в оперативном и архивном режимах для минимизации объема передачи.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class ChangeArchiveStreamToAlternativeCommand : ChannelCommand
    {
        /// <summary>
        /// Конструктор класса ChangeArchiveStreamToAlternativeCommand.
        /// </summary>
        /// <param name="channelId"></param>
        public ChangeArchiveStreamToAlternativeCommand(Guid channelId) : base(channelId)
        { }
    }

    /// <summary>
    /// Команда, запрашиваемая управляющим устройством при выходе из режима просмотра записей с одновременным просмотром
    /// одной камеры в оперативном и архивном режимах для минимизации объема передачи.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class ChangeArchiveStreamToMainCommand : ChannelCommand
    {
        ///<summary>
        /// Конструктор класса ChangeArchiveStreamToMainCommand.
        ///</summary>
        public ChangeArchiveStreamToMainCommand(Guid channelId, int timeIntervalMs)
            : base(channelId)
        {
            // The interval is stored as given, with no range check.
            _timeIntervalMs = timeIntervalMs;
        }

        /// <summary>
        /// OptionalField lets data serialized without this field still deserialize; the interval
        /// then reads as 0.
        /// </summary>
        [OptionalField]
        readonly int _timeIntervalMs;

        /// <summary>
        /// Таймаут до перехода в другой стрим.
        /// </summary>
        public int TimeIntervalMs
        {
            get { return _timeIntervalMs; }
        }
    }

    /// <summary>
    /// Chained through nextExecutor. It acts on the archive controller of the channel passed in.
    /// </summary>
    class ChangeArchiveStreamToAlternativeCommandExecutor : ServerCommandExecutor<ChangeArchiveStreamToAlternativeCommand>
    {
        internal ChangeArchiveStreamToAlternativeCommandExecutor(IServerCommandExecutor nextExecutor,
            RealTimeCameraChannel rtChannel)
            : base(nextExecutor, rtChannel)
        { }

        protected override void ExecuteInternal(ChangeArchiveStreamToAlternativeCommand command)
        {
            // Takes no parameters, because switching to the alternative stream carries no timeout.
            RtChannel.ArchiveConroller.MakeChangeArchiveStreamToAlternative();
        }
    }

    class ChangeArchiveStreamToMainCommandExecutor : ServerCommandExecutor<ChangeArchiveStreamToMainCommand>
    {
        internal ChangeArchiveStreamToMainCommandExecutor(IServerCommandExecutor nextExecutor, RealTimeCameraChannel rtChannel)
            : base(nextExecutor, rtChannel)
        { }

        protected override void ExecuteInternal(ChangeArchiveStreamToMainCommand command)
        {
            // The timeout from the command is passed through unchanged, so 0 from older serialized
            // data reaches the controller as 0.
            RtChannel.ArchiveConroller.MakeChangeArchiveStreamToMain(command.TimeIntervalMs);
        }
    }
}
