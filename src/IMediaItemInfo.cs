/// <summary>
/// Read-only view of a media item: its source, weight and label.
/// </summary>
public interface IMediaItemInfo
{
    IMediaSource Source { get; }
    double Weight { get; }
    string Label { get; }
}
