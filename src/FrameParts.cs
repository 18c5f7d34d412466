using System.Collections.Generic;
using Gardalor.Archiving;

/// <summary>
/// Receives a sample part, the candidate objects and the list of parts selected from them.
/// </summary>
public delegate void FramePartSelectionHandler(FramePartLink sample, List<FramePartLink> objects, List<FramePartLink> selected);

public interface IFramePartMatcher
{
    /// <summary>
    /// Returns an int result for the sample matched against the candidates.
    /// </summary>
    int FindMatch(FramePartLink sample, List<FramePartLink> candidates);
}
