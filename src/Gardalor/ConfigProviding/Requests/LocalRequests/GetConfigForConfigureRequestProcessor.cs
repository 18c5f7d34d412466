using System;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Gardalor.ConfigProviding.Requests.LocalRequests
{
    /// <summary>
    /// Отдает конфигурацию для настройки: the whole common config the server holds
    /// (ICommonConfigReader), to a super user or a user whose group may configure.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true, CanExecuteWhenIncorrectState = true)]
    public class GetConfigForConfigureRequestProcessor : SingleObjectRequestProcessor<GetConfigForConfigureRequest, CommonConfig>
    {
        private readonly ICommonConfigReader _configReader;
        private readonly IAuthorizator _authorizator;

        public GetConfigForConfigureRequestProcessor(ICommonConfigReader configReader, IAuthorizator authorizator)
        {
            _configReader = configReader;
            _authorizator = authorizator;
        }

        public override string ToString()
        {
            return "GetConfigForConfigureRequestProcessor";
        }

        protected override Exception _ValidateRequestSafe(GetConfigForConfigureRequest request)
        {
            // The signed-in user (none for the super user) is the config's, found by its password.
            if (_authorizator.AuthenticateSuperUser(request.AuthInfo) || (User != null && User.Group.CanConfigure))
                return null;

            CheckAntiFloodWhenIncorrectLoginOrPassword();
            return new ServerAccessDeniedException(GetType().Name);
        }

        protected override CommonConfig ProcessAndGetResult(GetConfigForConfigureRequest request)
        {
            return _configReader.GetCommonConfig();
        }
    }
}
