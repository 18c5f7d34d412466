using System;
using System.Collections.Generic;

public interface ISimilarityFinder
{
    /// <summary> Нахождение похожих объектов. </summary>
    List<int> FindSimilarObjectsIndexes(Gardalor.Analysis.MotionObjectIndex abstractIndex, List<Guid> searchChannels);
}
