/*
 * Returns indexes of objects similar to a given motion object index, searched across a list of
 * channels.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IObjectIndexSearcher
{
    List<int> FindSimilarObjectsIndexes(Gardalor.Analysis.MotionObjectIndex abstractIndex, List<Guid> searchChannels);
}
#pragma warning restore 1591
