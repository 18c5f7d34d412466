/*
 * Frame-skipping modes for video requests; Standart is the zero value.
 */
namespace Gardalor {
    public enum VideoRequiredFramesSkippingModes {
        Standart,
        OptimizedSpeed,
        OptimizedSpeedPreferOnlyIndependent,
    }
}
