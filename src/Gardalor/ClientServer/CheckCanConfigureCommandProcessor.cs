using System;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Проверка, может ли сервер отвечать на конфигурационные запросы этого пользователя: the
    /// answer is the exchange's own success, or ServerAccessDeniedException for a user who may not
    /// configure.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true, CanExecuteWhenIncorrectState = true)]
    public class CheckCanConfigureCommandProcessor : RequestProcessor<CheckCanConfigureCommand>
    {
        private readonly IAuthorizator _authorizator;

        public CheckCanConfigureCommandProcessor(IAuthorizator authorizator)
        {
            _authorizator = authorizator;
        }

        public override string ToString()
        {
            return "CheckCanConfigureCommandProcessor";
        }

        protected override Exception _ValidateRequestSafe(CheckCanConfigureCommand request)
        {
            // The signed-in user (none for the super user) is the config's, found by its password.
            if (_authorizator.AuthenticateSuperUser(request.AuthInfo) || (User != null && User.Group.CanConfigure))
                return null;

            CheckAntiFloodWhenIncorrectLoginOrPassword();
            return new ServerAccessDeniedException(GetType().Name);
        }

        protected override void ProcessRequestInternal(CheckCanConfigureCommand request)
        {
        }
    }
}
