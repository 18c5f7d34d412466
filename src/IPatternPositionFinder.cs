/*
 * Picks an integer position within a list of frame-part patterns for a new pattern.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public interface IPatternPositionFinder
{
    int FindPositionForPattern(FramePartLink newPattern, List<FramePartLink> patterns);

}
