using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Отдает адреса хранилища конфигурации: the urls of the config's main server.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class GetStorageUrlRequestProcessor : SingleObjectRequestProcessor<GetStorageUrlRequest, ServerUrls>
    {
        private readonly IMultiServerConfigReader _serversReader;

        public GetStorageUrlRequestProcessor(IMultiServerConfigReader serversReader)
        {
            _serversReader = serversReader;
        }

        public override string ToString()
        {
            return "GetStorageUrlRequestProcessor";
        }

        /// <summary>
        /// A config with no main server sends nothing.
        /// </summary>
        protected override ServerUrls ProcessAndGetResult(GetStorageUrlRequest request)
        {
            var mainServer = _serversReader.FindMainServer();
            return mainServer == null ? null : _serversReader.GetServerUrls(mainServer.Id);
        }
    }
}
