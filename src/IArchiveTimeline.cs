/*
 * Takes a list of chunks, returns a cursor at a given time and returns a summary TrackLog.
 */
using System;
using System.Collections.Generic;

public interface IArchiveTimeline {
	void UpdateChunks(List<_LLqFfxWG1Ulan7m1uUVnYY0tmuC> chunks);
	ArchiveCursor GetCursorAt(DateTime time);
	TrackLog GetSummary();
}
