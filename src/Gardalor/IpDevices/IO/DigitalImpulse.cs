using System;

namespace Gardalor.IpDevices.IO
{
    /// <summary>
    /// One step of a pulse train on a digital output: the level, held for DurationMs.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class DigitalImpulse
    {
        public int Value { get; set; }

        public int DurationMs { get; set; }
    }
}
