/*
 * Scores a frame part link against a list of candidate links and returns an int.
 */
using System.Collections.Generic;

public interface IFramePartLinkScorer
{
    int Score(Gardalor.Archiving.FramePartLink link,
        List<Gardalor.Archiving.FramePartLink> candidates);
}
