/*
 * Contract that compares one candidate against a list in strict or non-strict mode, returning a
 * bool and a score.
 */
using System.Collections.Generic;

using Gardalor.ClientServer;

namespace Gardalor
{
    public interface IMatchService
    {
        bool FindBestMatch(MatchCandidate candidate, List<MatchCandidate> candidates, bool strict, out double score);
    }
}
