/// <summary>
/// Service exposing five read-only state flags: recording, paused, muted, locked and visible.
/// </summary>
public interface IFeatureFlags : Gardalor.IService
{
    bool IsRecording { get; }
    bool IsPaused { get; }
    bool IsMuted { get; }
    bool IsLocked { get; }
    bool IsVisible { get; }
}
