using System;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Отдает всю конфигурацию в сжатом виде: the common config the server holds, packed by
    /// ConfigZipper, to a super user or a user whose group may configure.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class GetFullZippedConfigRequestProcessor : SingleObjectRequestProcessor<GetFullZippedConfigRequest, byte[]>
    {
        private readonly ICommonConfigReader _configReader;
        private readonly IAuthorizator _authorizator;

        public GetFullZippedConfigRequestProcessor(ICommonConfigReader configReader, IAuthorizator authorizator)
        {
            _configReader = configReader;
            _authorizator = authorizator;
        }

        public override string ToString()
        {
            return "GetFullZippedConfigRequestProcessor";
        }

        protected override Exception _ValidateRequestSafe(GetFullZippedConfigRequest request)
        {
            // The signed-in user (none for the super user) is the config's, found by its password.
            if (_authorizator.AuthenticateSuperUser(request.AuthInfo) || (User != null && User.Group.CanConfigure))
                return null;

            CheckAntiFloodWhenIncorrectLoginOrPassword();
            return new ServerAccessDeniedException(GetType().Name);
        }

        protected override byte[] ProcessAndGetResult(GetFullZippedConfigRequest request)
        {
            return ConfigZipper.GetZippedConfig(_configReader.GetCommonConfig());
        }
    }
}
