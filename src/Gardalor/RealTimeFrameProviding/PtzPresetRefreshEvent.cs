using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices.PTZ;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The names of a camera's PTZ presets, as its driver gave them.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventNotUseInScenarios]
    [Guid("A907D6F5-F420-4438-A8C9-D019382540F8")]
    public class PtzPresetRefreshEvent : RawEvent
    {
        public PtzPresetRefreshEvent(string[] presets)
        {
            Presets = presets;
        }

        public string[] Presets { get; private set; }
    }
}
