/*
 * Matches a track against candidates, optionally strictly, giving success and a score.
 */
using System.Collections.Generic;

public interface ITrackMatcher
{
	bool Match(Gardalor.Analysis.MotionObjectIndex track, List<Gardalor.Analysis.MotionObjectIndex> candidates, bool strict, out double score);
}
