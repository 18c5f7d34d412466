/*
 * Matches a vector against candidates, in strict mode or not, and returns a bool plus a score.
 */
using System.Collections.Generic;

public interface ISimilarityMatcher {
	bool MatchWithScore(Gardalor.Analysis.MotionObjectIndex vector, List<Gardalor.Analysis.MotionObjectIndex> candidates, bool strict, out double score);
}
