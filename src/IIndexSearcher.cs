/// <summary>
/// Contract building a ClassificationResult from a motion object index and a double coefficient.
/// </summary>
public interface IIndexSearcher
{
    ClassificationResult CreateIndexQuery(Gardalor.Analysis.MotionObjectIndex person, double distanceConfidenceCoefficient);
}
