using System;

namespace Gardalor.IpDevices.IO
{
    /// <summary>
    /// The level of one digital output (Index from 0); non-zero is on.
    /// </summary>
    [Serializable]
    public class DigitalOutputState
    {
        public int Index { get; set; }

        public int Value { get; set; }
    }
}
