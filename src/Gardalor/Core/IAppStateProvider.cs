namespace Gardalor.Core
{
    /// <summary>
    /// The startup stage the application is in, as the service locator asks it before it resolves
    /// a service.
    /// </summary>
    interface IAppStateProvider
    {
        bool IsRegisterStage();

        bool IsBuildStage();
    }
}
