/*
 * Compares one frame with a list of frames and reports similarity through an out value.
 */
using System.Collections.Generic;

public interface ISimilarityComparer {
    bool CompareFrames(IFrameDescriptor frame,
        List<IFrameDescriptor> comparedFrames, bool tryNext,
        out double similarity);
}
