/*
 * Lists the kinds of tracker alert, and each member carries a Description string under the
 * Common.Tracker.TrackerUtils prefix.
 */
using System.ComponentModel;

namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// Members have implicit values 0 to 4 in declared order, so inserting or reordering members
    /// changes the numbers of the later ones.
    /// </summary>
    [System.Serializable]
    public enum AlertType
    {
        [Description("Common.Tracker.TrackerUtils.DescriptionLineIntersection")]
        LineIntersection,
        [Description("Common.Tracker.TrackerUtils.DescriptionMovingInZone")]
        MovingInZone,
        [Description("Common.Tracker.TrackerUtils.DescriptionLongTimeZoneMoving")]
        LongTimeZoneMoving,
        [Description("Common.Tracker.TrackerUtils.DescriptionStoppedObject")]
        StoppedObject,
        [Description("Common.Tracker.TrackerUtils.DescriptionPeopleCounting")]
        PeopleCounting,
    }
}
