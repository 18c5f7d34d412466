/*
 * Scores a motion object index at a given time as a MotionObjectScore.
 */
using Gardalor.Analysis;

public interface IMotionObjectAnalyzer
{
    MotionObjectScore CalculateMotionScore(MotionObjectIndex motionObject, double time);
}
