/*
 * Selects which way movement counts, and each member carries a Description string.
 */
using System.ComponentModel;
namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// Both comes first, so it has value 0 and is the default of an unset field.
    /// </summary>
    [System.Serializable]
    public enum Direction
    {
        [Description("Common.Tracker.TrackerUtils.DescriptionBothDirection")]
        Both,
        [Description("Common.Tracker.TrackerUtils.DescriptionDirectionOne")]
        DirectionOne,
        [Description("Common.Tracker.TrackerUtils.DescriptionDirectionSecond")]
        DirectionSecond,
    }
}
