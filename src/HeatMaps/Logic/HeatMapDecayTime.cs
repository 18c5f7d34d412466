/*
 * Serializable heat map decay periods from five minutes to one hour with explicit values, where
 * each member's Description attribute holds a dotted key string.
 */
using System;
using System.ComponentModel;

namespace HeatMaps.Logic
{
    [Serializable, GardalorSerializable]
    public enum HeatMapDecayTime
    {
        [Description("Plugins.HeatMaps.GUI.Decay5Min")]
        FiveMinutes = 0,
        [Description("Plugins.HeatMaps.GUI.Decay10Min")]
        TenMinutes = 1,
        [Description("Plugins.HeatMaps.GUI.Decay30Min")]
        HalfHour = 2,
        [Description("Plugins.HeatMaps.GUI.Decay1Hour")]
        OneHour = 3,
    }
}
