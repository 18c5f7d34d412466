/// <summary>
/// Describes a tracked object by its classifier source, its confidence and a description.
/// </summary>
public interface ITrackedObjectInfo
{
    ObjectClassifier Source { get; }

    double Confidence { get; }

    string Description { get; }
}
