using Gardalor.ConfigProviding;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Отвечает, доступен ли сервер (asked before any login): this server's id from its config
    /// files and whether it is active.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = false, NeedLicense = true, CanExecuteWhenIncorrectState = true)]
    public class ServerIsAvailableRequestProcessor : SingleObjectRequestProcessor<ServerIsAvailableRequest, ServerIsAvailableInfo>
    {
        public override string ToString()
        {
            return "ServerIsAvailableRequestProcessor";
        }

        protected override ServerIsAvailableInfo ProcessAndGetResult(ServerIsAvailableRequest request)
        {
            return new ServerIsAvailableInfo
            {
                ServerId = new SingleServerConfigReader().TryGetServerId(),
                IsActive = VideoServerFacade.IsProviderAvailable && VideoServerFacade.ServerState == ServerStates.Active
            };
        }
    }
}
