/// <summary>
/// Read-only tracked item exposing a motion-object source, a weight and a label.
/// </summary>
public interface ITrackedItem
{
    Gardalor.Analysis.MotionObjectIndex Source { get; }

    double Weight { get; }

    string Label { get; }
}
