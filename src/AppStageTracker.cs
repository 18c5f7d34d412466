/*
 * Tracks the application's startup stage and enforces the order Wait, Register, Build, with Run
 * set last. The IsRegisterStage and IsBuildStage queries read the same single field that the Begin
 * methods write. Begin calls made out of order throw ServicesRegistrationException.
 */
using Gardalor;
using Gardalor.Core;

internal class AppStageTracker: IAppStateProvider
{
    AppState _appState;

    public AppState GetAppState()
    {
        return _appState;
    }

    void SetAppState(AppState state)
    {
        _appState = state;
    }

    public bool IsRegisterStage()
    {
        return GetAppState() == AppState.Register;
    }

    public bool IsBuildStage()
    {
        return GetAppState() == AppState.Build;
    }

    readonly IMcLogger _logger;
    public AppStageTracker(IMcLogger logger)
    {
        _logger = logger;
        // Starting in Wait is what lets the first BeginRegistration pass its check.
        SetAppState(AppState.Wait);
    }

    internal void BeginRegistration()
    {
        if (GetAppState() != AppState.Wait)
        {
            throw
                new ServicesRegistrationException("The registration phase of services must be called first and cannot be called again.");
        }

        _logger.LogInfo("*** Stage of registration services ***");
        SetAppState(AppState.Register);
    }

    internal void BeginBuild()
    {
        if (GetAppState() != AppState.Register)
        {
            throw
                new ServicesRegistrationException(
                    "The application assembly stage must be called after the registration phase and cannot be called again.");
        }

        _logger.LogInfo("*** Stage of building an application ***");
        SetAppState(AppState.Build);
    }

    /// <summary>
    /// Unlike the other transitions, this one checks no current stage, so Run can be entered from
    /// any stage; after it, IsBuildStage returns false.
    /// </summary>
    internal void BeginRun()
    {
        _logger.LogInfo("*** app running ***");
        SetAppState(AppState.Run);
    }
}
