/*
 * Try-style distance computation from one path node to a list of nodes, with an exact-mode flag.
 */
using System.Collections.Generic;

public interface IDistanceCalculator
{
    bool TryCalculateDistance(PathNode node, List<PathNode> nodes, bool exact, out double distance);
}
