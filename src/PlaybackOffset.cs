/// <summary>
/// The playback position information a tracked item carries (TrackedItem.Info, the offset that
/// IPlaybackPositionResolver maps). No caller reads a member of it yet.
/// </summary>
public class PlaybackOffset
{
}
