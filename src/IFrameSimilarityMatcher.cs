/*
 * Tests a descriptor against candidate descriptors, returning a match flag and giving the
 * similarity through an out value.
 */
using System.Collections.Generic;

public interface IFrameSimilarityMatcher
{
    bool IsMatch(FrameDescriptor descriptor, List<FrameDescriptor> candidates, bool flag, out double similarity);
}
