/// <summary>
/// Tracking result with source index, weight and label.
/// </summary>
public interface ITrackedItem
{
    AbstractIndex Source { get; }

    double Weight { get; }

    string Label { get; }
}
