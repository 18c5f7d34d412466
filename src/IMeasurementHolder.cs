/// <summary>
/// Read-only measurement made of a unit, a numeric value and a text label.
/// </summary>
public interface IMeasurementHolder
{
    Gardalor.Analysis.MotionObjectIndex Unit { get; }

    double Value { get; }

    string Label { get; }
}
