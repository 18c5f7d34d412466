/*
 * A single motion match: its motion index, its colour distance and its object label.
 */
using Gardalor.Analysis;

public interface IMotionMatch
{
    MotionObjectIndex MotionIndex { get; }
    double ColorDistance { get; }
    string ObjectLabel { get; }
}
