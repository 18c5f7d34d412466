/*
 * Declares archive playback: seeking a video frame by time, playing, stopping, finding fragments
 * in a time range, and pulling frames. Play, RequestNextFrames and GetNextFrames share direction,
 * speed, frame-skipping, sound and buffering options. Their trailing optional flags default to
 * false, and searchType defaults to SearchTypes.Nearest.
 */
using System;

using Gardalor.NewArchive;

public interface IArchivePlayer : IDisposable
{
	void FindVideoFrame( DateTime findTime );
	void Play(bool forward, double speed, bool canSkipFrames,
		bool loadSound, int maxBufferedFrames,
		DateTime? startTime=null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest );

	bool IsPlaying { get; }

	void RequestNextFrames(bool forward, double speed, bool canSkipFrames,
		bool loadSound,
		int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null,
		bool forceOnlyIFrames = false,
		bool forceOnlyIFromDb = false,
		bool oneVideoFrameOnly = false);
	bool IsWaitingForFrames { get; }

	/// <summary>
	/// Unlike RequestNextFrames, this returns frames as an ArchiveDataItem and takes a timeout in
	/// milliseconds and a group id.
	/// </summary>
	ArchiveDataItem GetNextFrames(bool forward, double speed, bool canSkipFrames,
		bool loadSound,
		int maxBufferedFrames,
		int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null,
		bool forceOnlyIFrames = false,
		bool forceOnlyIFromDb = false,
		bool oneVideoFrameOnly = false);

	void Stop();

	bool IsPaused { get; }
	void FindFragments( DateTime fromTime, DateTime toTime );
}
