/// <summary>
/// Archive search session over a start and end time. TrySearch fills a caller list with frames for
/// the given channels, selection and status changes are raised as events, and CreateSearch builds
/// detection info from a frame.
/// </summary>
public interface IArchiveSession {
    System.DateTime StartTime { get; set; }
    
    System.DateTime EndTime { get; set; }

	bool TrySearch(System.DateTime start, System.DateTime end, System.Collections.Generic.List<IFrameInfo2> items, System.Collections.Generic.List<System.Guid> channelIds);

	IFrameInfo2 SelectedItem { get; }

    event System.Action<IFrameInfo2> ItemSelected;
    event ItemStatusHandler StatusChanged;

	IDetectionInfo CreateSearch(IFrameInfo2 frameInfo);

	System.Collections.Generic.List<System.Guid> GetChannelIds();

	void Clear();
}
