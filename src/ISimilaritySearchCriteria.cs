/// <summary>
/// Search criteria made up of the index to match, a numeric threshold and a label.
/// </summary>
public interface ISimilaritySearchCriteria {
	Gardalor.Analysis.MotionObjectIndex SearchIndex { get; }
	double Threshold { get; }
	string Label { get; }
}
