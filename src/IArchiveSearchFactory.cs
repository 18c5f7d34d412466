using Gardalor;

/// <summary>
/// Creates cross-camera search sessions for an authenticated user.
/// </summary>
public interface IArchiveSearchFactory : IService
{
    /// <summary>
    /// Создает сессию межкамерного поиска.
    /// </summary>
    /// <param name="info">Данные авторизации.</param>
    ICrossCameraSearch CreateSession(AuthInfo info);

    IArchiveTimeline GetFrameSource();

    IServerTopology GetCaptionService();
}
