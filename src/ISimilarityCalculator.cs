/*
 * Compares an item against candidates, optionally in strict mode, and returns success together
 * with a similarity value.
 */
using System.Collections.Generic;

public interface ISimilarityCalculator
{
    bool CalculateSimilarity(ComparedItem item, List<ComparedItem> candidates, bool strict, out double similarity);
}
