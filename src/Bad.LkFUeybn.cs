public class MessengerIntegrationModule : RegistrationModule
{
    public override void RegisterModules(IComponentRegistry registry, IEnvironment environment)
    {
        registry.RegisterComponentWithFactory<RegistrationModule>(ComponentPaths.MessengerBotIntegrationAssembly);
    }

    public override void RegisterServices(IServiceContainer services, IEnvironment environment)
    {
        if (environment.IsServer)
        {
            services.RegisterType<ISignatureService, CameraMessageFormatter>();
            services.RegisterType<ISmtpServerSelector, ServerSmtpServerSelector>();
        }
        else
        {
            services.RegisterType<ISignatureService, LocalizedMessageFormatter>();
            services.RegisterType<ISmtpServerSelector, LocalSmtpServerSelector>();
        }
    }
}
