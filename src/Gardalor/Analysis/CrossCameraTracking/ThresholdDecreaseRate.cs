/*
 * Serializable levels of a threshold decrease rate, from None through High.
 */
using System;

namespace Gardalor.Analysis.CrossCameraTracking {
    [Serializable]
    [GardalorSerializable]
    public enum ThresholdDecreaseRate {
        None,
        Low,
        Middle,
        High,
    }
}
