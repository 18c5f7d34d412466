/*
 * Disposable archive player that keeps a current ArchiveFrame, accepts added results, seeks, plays
 * a time range and searches frames.
 */
using System;
using Gardalor.NewArchive;

public interface IArchivePlayer: IDisposable  {
	void Stop();
	ArchiveFrame GetCurrentResult();
	void SetCurrent(ArchiveFrame frame);
	void AddResult(ArchiveFrame frame);
	void SeekTo(DateTime time);
	void PlayRange(DateTime start, DateTime end);
	/// <summary>
	/// If they are omitted, searchType is Nearest, time is null and all three option flags are
	/// false.
	/// </summary>
	ArchiveFrame SearchArchive(bool forward, double speed, bool onlyKeyFrames, bool canSkip, int offset, int count, Guid channelId, SearchTypes searchType = SearchTypes.Nearest, DateTime? time = default(DateTime?), bool firstOption = default(bool), bool secondOption = default(bool), bool thirdOption = default(bool));
}
