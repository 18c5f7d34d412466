using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.Core;

namespace Gardalor.Config
{
    public class CommonConfigModule<TDependImplementation> : DependentModule<ICommonConfigReader, TDependImplementation> where TDependImplementation : ICommonConfigReader
    {
        public override void RegisterModules(IComponentRegistry moduleRegistrator, IEnvironment environment)
        {

        }

        protected override void RegisterServicesWithDep(IServiceContainer serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterService<IAuthorizator, ClientAuthorizer>();
            serviceRegistrator.RegisterService<IAuthenticator, ClientAuthorizer>();
            serviceRegistrator.RegisterService<IChannelsConfigReader, ChannelsConfigReader>();
            serviceRegistrator.RegisterService<IGeneralConfigParamsReader, GeneralConfigParamsReader>();
            serviceRegistrator.RegisterService<IMultiServerConfigReader, MultiServerConfigReader>();
            serviceRegistrator.RegisterService<ConfigProviding.IServerForChannelResolver, ChannelsConfigReader>();
            serviceRegistrator.RegisterService<ICurrentUserService, AuthenticationService>();
            serviceRegistrator.RegisterService<IAuthenticationSession, AuthenticationService>();
            serviceRegistrator.RegisterService<IClientLimitService, RemoteClientControlService>();
            serviceRegistrator.RegisterService<IRemoteClientManager, RemoteClientRegistry>();
        }
    }
}
