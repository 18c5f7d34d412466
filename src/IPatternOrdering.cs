/*
 * Returns the position in a list where a new frame-part link pattern belongs.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public interface IPatternOrdering
{
    int FindPositionForPattern(FramePartLink newPattern, List<FramePartLink> patterns);
}
