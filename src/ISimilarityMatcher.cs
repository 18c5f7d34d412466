using System.Collections.Generic;

public interface ISimilarityMatcher {
	/// <summary>
	/// Score is returned through an out parameter alongside the match result.
	/// </summary>
	bool MatchWithScore(FeatureVector vector, List<FeatureVector> candidates, bool strict, out double score);
}
