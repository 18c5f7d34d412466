/*
 * Classifies an object from a motion object index against a numeric threshold.
 */
using Gardalor.Analysis;

public interface IMotionIndexAnalyzer
{
    ObjectClassification Analyze(MotionObjectIndex index,
        double threshold);
}
