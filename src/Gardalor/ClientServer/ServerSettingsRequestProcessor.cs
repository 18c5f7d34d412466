using Gardalor.Config;
using Gardalor.ConfigProviding;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Отдает настройки сервера: the server settings of its config file (none sent when there is
    /// no such file).
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class ServerSettingsRequestProcessor : SingleObjectRequestProcessor<ServerSettingsRequest, ServerSettings>
    {
        public override string ToString()
        {
            return "ServerSettingsRequestProcessor";
        }

        protected override ServerSettings ProcessAndGetResult(ServerSettingsRequest request)
        {
            return new SingleServerConfigReader().TryGetServerSettings();
        }
    }
}
