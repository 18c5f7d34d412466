using Gardalor.ClientServer.Interfaces;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Carries out the commands sent to one live channel: each command goes down the channel's
    /// chain of command executors (the first of them is Executor), and the link that takes the
    /// command's kind runs it. A command no link takes is dropped, as the chain itself does.
    /// </summary>
    public class CommandProcessor
    {
        /// <summary>
        /// The first link of the channel's executor chain; null while the channel has none.
        /// </summary>
        public IServerCommandExecutor Executor { get; set; }

        /// <summary>
        /// The channel's device PTZ and outputs, which take the camera commands; null while the
        /// channel has no device commands.
        /// </summary>
        public CameraDeviceBridge IpDeviceCommandsService { get; set; }

        /// <summary>
        /// isLocal tells that the command is known to be meant for this server's own channel, so
        /// it is run here without other checks; a command that is not marked local is run only
        /// when it names a channel.
        /// </summary>
        public void ExecCommand(ChannelCommand command, bool isLocal)
        {
            if (command == null || Executor == null)
                return;
            if (!isLocal && command.ChannelIds.Count == 0)
                return;
            Executor.Execute(command);
        }
    }
}
