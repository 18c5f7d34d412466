/// <summary>
/// Pair of flags telling whether audio and video are present.
/// </summary>
internal struct FlagPair
{
	public bool HasAudio;
	public bool HasVideo;
}
