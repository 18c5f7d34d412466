/*
 * Compares one request-tagged frame part against a list of them, returning an int.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public interface IFramePartComparer
{
    int CompareFramePart(FramePartWithReqId link, List<FramePartWithReqId> objLinks);
}
