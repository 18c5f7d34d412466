/*
 * Device connection status. Unknow, at 0, has no Description attribute, unlike the other two
 * members.
 */
using Gardalor.Core;
using System.ComponentModel;

namespace Gardalor.Gis.States
{
    public enum DeviceStatus
    {
        Unknow = 0,
        [Description("GUI.GIS.States.ConnectionErrorDeviceStatus")]
        ConnectionError = 1,
        [Description("GUI.GIS.States.NormalDeviceStatus")]
        Normal = 2,
    }
}
