using System;
using System.Collections.Generic;

public interface ISimilarObjectFinder {
	/// <summary>
	/// Returns indexes of matching objects across the given channels.
	/// </summary>
	List<int> FindSimilarObjectsIndexes(ObjectSearchIndex abstractIndex, List<Guid> searchChannels);
}
