using System.Collections.Generic;

public interface ITrackMatcher
{
	/// <summary>
	/// Compares a track with candidate tracks; the match score is returned through score.
	/// </summary>
	bool Match(TrackedObject track, List<TrackedObject> candidates, bool strict, out double score);
}
