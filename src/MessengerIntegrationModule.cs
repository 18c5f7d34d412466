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
        // The factory above skips the program's own modules, so the bot integration's stand-in is registered
        // here, with the lifecycle that starts it with the server.
        services.RegisterService<Gardalor.IMessengerBotService, MessengerBot.MessengerBotService>();
        services.RegisterService<IServerLifecycle, MessengerBotLifecycle>();
    }
}
