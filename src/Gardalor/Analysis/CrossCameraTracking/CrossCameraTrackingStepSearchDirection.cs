namespace Gardalor.Analysis.CrossCameraTracking
{
    /// <summary>
    /// Мини-направления ("middleDirection") символизируют текущее направление поиска, которое выбрал пользователь (изменяя <see cref="CrossCameraTrackingControl.Direction"/>)
    /// </summary>
    public enum CrossCameraTrackingStepSearchDirection
    {
        /// <summary>
        /// Forward is 0 and the default; CurrentInterval is 2.
        /// </summary>
        Forward,

        Backward,

        CurrentInterval,
    }
}
