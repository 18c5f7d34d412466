/*
 * Tries to match a track against candidates, optionally requiring an exact match, and reports the
 * similarity through an out parameter.
 */
using System.Collections.Generic;

public interface ITrackMatcher
{
    bool TryMatch(TrackDescriptor track,
        List<TrackDescriptor> candidates, bool exactMatch, out double similarity);
}
