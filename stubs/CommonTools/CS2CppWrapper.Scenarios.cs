// Stand-in for the outside CommonTools library (namespaces CommonTools.CS2CppWrapper.Scenarios.*): the
// settings of the native tracker and line-counting scenarios, as far as src/ uses them.
using System;

namespace CommonTools.CS2CppWrapper.Scenarios.Tracker
{
    /// <summary>
    /// Settings of one tracker alert zone; serialized whole into the tracker's events.
    /// </summary>
    [Serializable]
    public class AlertSettings
    {
    }
}

namespace CommonTools.CS2CppWrapper.Scenarios.LineCounting
{
    /// <summary>
    /// General (not per channel) settings of the scenario; created empty by Gardalor.Analysis.TrackerNS.Settings.
    /// </summary>
    [Serializable]
    public class GeneralSettings
    {
    }

    /// <summary>
    /// Per-channel settings of the scenario; created empty by Gardalor.Analysis.TrackerNS.Settings.
    /// </summary>
    [Serializable]
    public class ChannelSettings
    {
    }
}
