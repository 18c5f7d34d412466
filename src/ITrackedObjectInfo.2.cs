/// <summary>
/// Details of a tracked item: its owning frame time code, a distance and a label.
/// </summary>
public interface ITrackedObjectInfo
{
    FrameTimeCode Owner { get; }

    double Distance { get; }

    string Label { get; }
}
