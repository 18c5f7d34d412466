// Stand-in for the outside CommonTools library (namespace CommonTools.Algorithms.Tracking): only what src/ uses.
using System;

namespace CommonTools.Algorithms.Tracking
{
    /// <summary>
    /// Settings of a tracking alert zone; carried whole inside TrackAlertEvent.
    /// </summary>
    [Serializable]
    public class AlertZone
    {
    }

    /// <summary>
    /// Kind of alert a zone raises; TrackAlertEvent stores it as an int described by
    /// Gardalor.Analysis.TrackerNS.TrackingAlertType, so the values follow that enum.
    /// </summary>
    public enum AlertZoneType
    {
        LineIntersection,
        MovingInZone,
        LongTimeZoneMoving
    }

    /// <summary>
    /// Class of a detected object; stored as an int.
    /// </summary>
    public enum DetectionClasses
    {
    }

    /// <summary>
    /// Sub-class of a detected object; stored as an int.
    /// </summary>
    public enum DetectionSubClasses
    {
    }
}
