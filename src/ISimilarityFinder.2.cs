/*
 * Returns indexes of objects similar to a Shape across the given channels.
 */
using System;
using System.Collections.Generic;

public interface ISimilarityFinder
{
    List<int> FindSimilarObjectsIndexes(Shape abstractIndex,
        List<Guid> searchChannels);
}
