/*
 * Returns the indexes of objects similar to a given index across the listed channels.
 */
using System;
using System.Collections.Generic;

public interface ISimilarObjectFinder {
	List<int> FindSimilarObjectsIndexes(Gardalor.Analysis.MotionObjectIndex abstractIndex, List<Guid> searchChannels);
}
