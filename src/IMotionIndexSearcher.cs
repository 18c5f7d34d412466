/*
 * Searches motion indexes for channel and quantize-mode patterns, filling a result list passed by
 * reference so the caller's list may be replaced.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Gardalor.Analysis;
using Gardalor.Archiving.InteractiveSearch;

public interface IMotionIndexSearcher
{
    void SearchMotionIndex(List<IndexatorPattern> channelsAndQuantizeModes, ref List<MotionObjectIndex> resultFileTableOfMotionObject);
}
