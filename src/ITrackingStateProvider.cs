/// <summary>
/// Returns a TrackingState for a motion object index at a given threshold.
/// </summary>
public interface ITrackingStateProvider {
	TrackingState GetTrackingState(Gardalor.Analysis.MotionObjectIndex index, double threshold);
}
