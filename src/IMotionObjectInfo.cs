/*
 * Describes a motion object: its index, color distance and label.
 */
using Gardalor.Analysis;

public interface IMotionObjectInfo
{
    MotionObjectIndex MotionIndex { get; }
    double ColorDistance { get; }
    string ObjectLabel { get; }
}
