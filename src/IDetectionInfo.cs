/*
 * A detected object paired with a confidence value and a text label.
 */
using Gardalor;
public interface IDetectionInfo {
    IDetectedObject Object { get; }

    double Confidence { get; }

    string Label { get; }
}
