/*
 * Service module for ICommonConfigReader implemented by TReader; it pulls in the common config
 * reader module and the config module as sub-modules.
 */
namespace ActiveDirectoryAuthentication
{
    using Gardalor;
    using Gardalor.Config;

    public class ConfigServiceModule<TReader> : ServiceModuleBase<ICommonConfigReader, TReader> where TReader : ICommonConfigReader
    {
        public override void RegisterSubModules(IModuleRegistry registry, ModuleContext context)
        {
            registry.RegisterModule<CommonConfigReaderModule>();
            registry.RegisterModule<CommonConfigModule<TReader>>();
        }

        /// <summary>
        /// Registers nothing itself; the work is done by the sub-modules above.
        /// </summary>
        protected override void RegisterServicesWithDep(IServiceRegistry services, ModuleContext context)
        {
        }
    }
}
