using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Выполнение команды канала: each live channel of this server that the command names runs it
    /// through its command processor, down the channel's executor chain; a channel the server does
    /// not have is passed over.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class ChannelCommandRequestProcessor : RequestProcessor<ChannelCommandRequest>
    {
        public override string ToString()
        {
            return "ChannelCommandRequestProcessor";
        }

        protected override void ProcessRequestInternal(ChannelCommandRequest request)
        {
            ExecCommand(request.ChannelCommand);
        }

        internal static void ExecCommand(ChannelCommand command)
        {
            foreach (var channelId in command.ChannelIds)
            {
                var channel = VideoServerFacade.GetServerRealTimeCameraChannel(channelId);
                if (channel != null)
                    channel.CommandProcessor.ExecCommand(command, false);
            }
        }
    }
}
