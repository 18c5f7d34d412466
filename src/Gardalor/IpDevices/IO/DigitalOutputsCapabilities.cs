using System;

namespace Gardalor.IpDevices.IO
{
    /// <summary>
    /// What a device's digital outputs can do.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class DigitalOutputsCapabilities
    {
        public bool ImpulseModeSupports { get; set; }

        public bool OutputsStatesRequestSupported { get; set; }
    }
}
