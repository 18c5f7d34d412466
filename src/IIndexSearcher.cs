public interface IIndexSearcher
{
    /// <summary>
    /// The coefficient scales the distance tolerance used when matching the index.
    /// </summary>
    ClassificationResult CreateIndexQuery(AbstractIndex person, double distanceConfidenceCoefficient);
}
