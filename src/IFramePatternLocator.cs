/*
 * Finds the position for a new frame part link pattern within a list of existing patterns.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public interface IFramePatternLocator
{
    int FindPositionForPattern(FramePartLink newPattern, List<FramePartLink> patterns);
}
