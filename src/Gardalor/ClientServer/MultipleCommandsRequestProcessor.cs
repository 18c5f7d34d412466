namespace Gardalor.ClientServer
{
    /// <summary>
    /// Несколько команд генерации событий: each command goes to the channels it names, as a single
    /// channel command does.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class MultipleCommandsRequestProcessor : RequestProcessor<MultipleCommandsRequest>
    {
        public override string ToString()
        {
            return "MultipleCommandsRequestProcessor";
        }

        protected override void ProcessRequestInternal(MultipleCommandsRequest request)
        {
            foreach (var command in request.MultipleCommands)
                ChannelCommandRequestProcessor.ExecCommand(command);
        }
    }
}
