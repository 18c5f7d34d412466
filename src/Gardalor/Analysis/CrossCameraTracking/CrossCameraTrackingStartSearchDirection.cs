using Gardalor.Analysis.CrossCameraTracking.Controls;

namespace Gardalor.Analysis.CrossCameraTracking
{
    /// <summary>
    /// Стартовое направление <see cref="CrossCameraTrackingForm"/> и <see cref="DockableCrossCameraTracking"/>
    /// </summary>
    public enum CrossCameraTrackingStartSearchDirection
    {
        /// <summary>
        /// ForwardNearest is 0, so an unset start direction means ForwardNearest.
        /// </summary>
        ForwardNearest,

        BackwardNearest,

        BothDirectionsNearest,
    }
}
