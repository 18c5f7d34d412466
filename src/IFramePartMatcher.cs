/*
 * Matches a sample frame part against a candidate list, reporting the outcome as an int.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public interface IFramePartMatcher
{
    int FindMatch(FramePartLink sample, List<FramePartLink> candidates);
}
