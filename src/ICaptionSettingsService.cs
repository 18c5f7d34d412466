using Gardalor;
using Gardalor.Config;

/// <summary>
/// Сервис параметров титров.
/// </summary>
public interface ICaptionSettingsService : IService
{
    /// <summary>
    /// Параметры титров.
    /// </summary>
    CaptionParameters CaptionParameters { get; set; }
}
