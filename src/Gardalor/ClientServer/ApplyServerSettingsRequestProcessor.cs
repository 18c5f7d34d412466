using System;
using Gardalor.Config;
using Gardalor.ConfigProviding;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Сохраняет настройки сервера: a super user or a user whose group may configure writes them
    /// into the server's settings file, where SingleServerConfigReader reads them, and the running
    /// server takes them.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class ApplyServerSettingsRequestProcessor : RequestProcessor<ApplyServerSettingsRequest>
    {
        private readonly IAuthorizator _authorizator;

        public ApplyServerSettingsRequestProcessor(IAuthorizator authorizator)
        {
            _authorizator = authorizator;
        }

        public override string ToString()
        {
            return "ApplyServerSettingsRequestProcessor";
        }

        protected override Exception _ValidateRequestSafe(ApplyServerSettingsRequest request)
        {
            // The signed-in user (none for the super user) is the config's, found by its password.
            if (_authorizator.AuthenticateSuperUser(request.AuthInfo) || (User != null && User.Group.CanConfigure))
                return null;

            CheckAntiFloodWhenIncorrectLoginOrPassword();
            return new ServerAccessDeniedException(GetType().Name);
        }

        protected override void ProcessRequestInternal(ApplyServerSettingsRequest request)
        {
            var settingsKeeper = new CycledFileKeeper<ServerSettings>(MacroscopPaths.ServerConfFilePath,
                LogHost.GetLogger2("ConfigStorage_Server"), false, false);
            if (!settingsKeeper.TrySaveData(request.ServerSettings))
            {
                throw new ServerRequestErrorException("The server settings could not be saved");
            }

            if (VideoServerFacade.IsProviderAvailable)
            {
                VideoServerFacade.SetNewServerSettings(request.ServerSettings);
            }
        }
    }
}
