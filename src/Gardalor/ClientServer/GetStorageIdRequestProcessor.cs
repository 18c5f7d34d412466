using System;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Отдает идентификатор хранилища конфигурации: the id of the config's main server.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class GetStorageIdRequestProcessor : SingleObjectRequestProcessor<GetStorageIdRequest, Box<Guid>>
    {
        private readonly IMultiServerConfigReader _serversReader;

        public GetStorageIdRequestProcessor(IMultiServerConfigReader serversReader)
        {
            _serversReader = serversReader;
        }

        public override string ToString()
        {
            return "GetStorageIdRequestProcessor";
        }

        /// <summary>
        /// A config with no main server sends nothing, which the client takes for no id.
        /// </summary>
        protected override Box<Guid> ProcessAndGetResult(GetStorageIdRequest request)
        {
            var mainServer = _serversReader.FindMainServer();
            return mainServer == null ? null : new Box<Guid>(mainServer.Id);
        }
    }
}
