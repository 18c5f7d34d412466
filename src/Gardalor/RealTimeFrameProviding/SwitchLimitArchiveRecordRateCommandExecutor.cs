/*
 * Applies a limit-archive-record-rate command by passing its initiator, limited flag and time
 * interval in milliseconds unchanged to the channel archive controller's bitrate limiter.
 */
using Gardalor.ClientServer.Interfaces;

namespace Gardalor.RealTimeFrameProviding
{
    class SwitchLimitArchiveRecordRateCommandExecutor : ServerCommandExecutor<LimitArchiveRecordRateCommand>
    {
        internal SwitchLimitArchiveRecordRateCommandExecutor(IServerCommandExecutor nextExecutor, RealTimeCameraChannel rtChannel)
            : base(nextExecutor, rtChannel)
        { }

        protected override void ExecuteInternal(LimitArchiveRecordRateCommand limitTempEnableCommand)
        {
            RtChannel.ArchiveConroller.SetArchiveBitrateLimiter(limitTempEnableCommand.Initiator,
                limitTempEnableCommand.IsArchiveRateLimited, limitTempEnableCommand.TimeIntervalMs);
        }
    }
}
