using Gardalor;
using Gardalor.Config;

/// <summary>
/// CaptionParameters is read-write, so any holder of this service can replace the caption settings.
/// </summary>
public interface ICaptionProvider : IService
{
    /// <summary>
    /// информация о добавляемых комментариях
    /// </summary>
    CaptionParameters CaptionParameters { get; set; }
}
