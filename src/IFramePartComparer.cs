/*
 * Contract returning, as an int, the index of a frame part within a list of candidates.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public interface IFramePartComparer
{
	int IndexOf(FramePartWithReqId framePart, List<FramePartWithReqId> candidates);
}
