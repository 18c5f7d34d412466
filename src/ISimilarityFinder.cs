using System;
using System.Collections.Generic;

public interface ISimilarityFinder
{
    /// <summary> Нахождение похожих объектов. </summary>
    List<int> FindSimilarObjectsIndexes(AbstractIndex abstractIndex, List<Guid> searchChannels);
}
