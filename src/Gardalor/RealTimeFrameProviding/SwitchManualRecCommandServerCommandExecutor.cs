/*
 * Turns a manual recording command into a call that switches manual recording on or off for the
 * command's initiator on the channel's archive controller.
 */
using Gardalor.ClientServer.Interfaces;

namespace Gardalor.RealTimeFrameProviding
{
    class SwitchManualRecCommandServerCommandExecutor : ServerCommandExecutor<SwitchManualRecCommand>
    {
        internal SwitchManualRecCommandServerCommandExecutor(IServerCommandExecutor nextExecutor, RealTimeCameraChannel rtChannel)
            : base(nextExecutor, rtChannel)
        { }

        protected override void ExecuteInternal(SwitchManualRecCommand swithcRecCommand)
        {
            bool recState = swithcRecCommand.RecState;
            int timeInterval = 0;
            // The interval is read only when recording is turned on; turning it off always sends
            // 0. A value of -1 becomes 300000 ms, so RecState true with TimeInterval -1 sends
            // 300000. Any other value is passed through unchanged.
            if (recState)
            {
                timeInterval = swithcRecCommand.TimeInterval;
                if (timeInterval == -1)
                    timeInterval = 300000; // по умолчанию - 5 минут
            }
            RtChannel.ArchiveConroller.SetManualRecordState(swithcRecCommand.Initiator, recState, timeInterval);
        }
    }
}
