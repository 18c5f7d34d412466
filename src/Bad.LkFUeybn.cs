public class MessengerIntegrationModule : RegistrationModule
{
    public override void RegisterModules(IComponentRegistry registry, IEnvironment environment)
    {
        registry.RegisterComponentWithFactory<RegistrationModule>(ComponentPaths.MessengerBotIntegrationAssembly);
    }

    public override void RegisterServices(IServiceContainer services, IEnvironment environment)
    {
        if (environment.IsFeatureEnabled())
        {
            services.RegisterService<ISignatureService, CameraMessageFormatter>();
            services.RegisterService<ISmtpServerSelector, CloudEmailSettingProvider>();
        }
        else
        {
            services.RegisterService<ISignatureService, LocalizedMessageFormatter>();
            services.RegisterService<ISmtpServerSelector, DefaultMailSettingProvider>();
        }
    }
}
