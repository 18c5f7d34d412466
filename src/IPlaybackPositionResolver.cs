/// <summary>
/// Resolves a playback offset and speed into a CameraStateSnapshot.
/// </summary>
public interface IPlaybackPositionResolver
{
    CameraStateSnapshot Resolve(PlaybackOffset offset, double speed);
}
