using Gardalor.Analysis;

public interface IMotionObjectMatcher
{
	AnalysisResult FindMotionObjects(MotionObjectIndex index, double threshold);
}
