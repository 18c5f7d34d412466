public interface ITrackingStateProvider {
	/// <summary>
	/// The threshold decides which objects count as tracked matches.
	/// </summary>
	TrackingState GetTrackingState(ObjectSearchIndex index, double threshold);
}
