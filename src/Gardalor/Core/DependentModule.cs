/*
 * Registers one mapping from TDependService to TDependImpl in the service container, logs it, and
 * then calls the subclass's RegisterServicesWithDep with the same container and environment. The
 * subclass's own services are therefore always registered after that mapping.
 */
using System;
using Autofac.Core;
using CommonTools.Extensions;

namespace Gardalor.Core
{
    public abstract class DependentModule<TDependService, TDependImpl> : RegistrationModule
        where TDependService : IService
        where TDependImpl : TDependService
    {
        public override void RegisterServices(IServiceContainer serviceRegistrator, IEnvironment environment)
        {
            Type moduleType = GetType();
            Type serviceType = typeof (TDependService);
            Type typeRealisation = typeof (TDependImpl);
            LogHost.ApplicationLogger.LogInfo(
                $"Modular {moduleType.Name} Provided dependent service {serviceType.Name} as sales {typeRealisation.Name}.We register dependence.");
            serviceRegistrator.RegisterService<TDependService, TDependImpl>();
            RegisterServicesWithDep(serviceRegistrator, environment);
        }

        /// <summary>
        /// Subclass hook; by the time it runs, the TDependService mapping is already in the
        /// container.
        /// </summary>
        protected abstract void RegisterServicesWithDep(IServiceContainer serviceRegistrator,
            IEnvironment environment);
    }
}
