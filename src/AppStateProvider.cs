using Gardalor;
using Gardalor.Core;

/// <summary>
/// Предоставляет доступ к состоянию приложения.
/// </summary>
internal class AppStateProvider : IAppStateProvider
{
    /// <summary>
    /// Состояние приложения.
    /// </summary>
    private AppState _appState;
    /// <summary>
    /// Логгер.
    /// </summary>
    private readonly IMcLogger _logger;

    private AppState AppState
    {
        get { return _appState; }
        set { _appState = value; }
    }

    /// <summary>
    /// Возвращает состояние приложения.
    /// </summary>
    public AppState GetState()
    {
        return _appState;
    }

    /// <inheritdoc />
    public bool IsAppRunning => AppState == AppState.Run;

    /// <summary>
    /// Показывает, что приложение находится на этапе регистрации сервисов.
    /// </summary>
    public bool IsRegisterStage()
    {
        return AppState == AppState.Register;
    }

    /// <summary>
    /// Показывает, что приложение находится на этапе построения.
    /// </summary>
    public bool IsBuildStage()
    {
        return AppState == AppState.Build;
    }

    /// <summary>
    /// Инициализирует экземпляр класса <see cref="AppStateProvider"/>.
    /// </summary>
    /// <param name="logger">Логгер.</param>
    public AppStateProvider(IMcLogger logger)
    {
        _logger = logger;
        AppState = AppState.Wait;
    }

    /// <summary>
    /// Устанавливает состояние приложения на этап регистрации сервисов.
    /// </summary>
    internal void EnterRegisterStage()
    {
        // The stages must advance strictly Wait, then Register, then Build. Each entry method
        // throws on being called twice or out of order.
        if (AppState != AppState.Wait)
        {
            throw new ServicesRegistrationException(
                "Этап регистрации Сервисов должен быть вызван первым и не может быть вызван повторно.");
        }

        _logger.LogInfo("***ЭТАП РЕГИСТРАЦИИ СЕРВИСОВ***");
        AppState = AppState.Register;
    }

    /// <summary>
    /// Устанавливает состояние приложения на этап построения приложения.
    /// </summary>
    internal void EnterBuildStage()
    {
        if (AppState != AppState.Register)
        {
            throw new ServicesRegistrationException(
             "Этап сборки приложения должен быть вызван после этапа регистрации и не может быть вызван повторно.");
        }

        _logger.LogInfo("***ЭТАП ПОСТРОЕНИЯ ПРИЛОЖЕНИЯ***");
        AppState = AppState.Build;
    }

    /// <summary>
    /// Устанавливает состояние приложения на этап работы приложения.
    /// </summary>
    internal void EnterRunStage()
    {
        _logger.LogInfo("***ПРИЛОЖЕНИЕ ЗАПУЩЕНО***");
        AppState = AppState.Run;
    }
}
