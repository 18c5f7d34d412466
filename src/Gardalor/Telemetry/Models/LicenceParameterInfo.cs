/*
 * Immutable record of one licence parameter: its label, the licensed maximum and the amount in
 * use, as LicenseInfo fills them.
 */
using System;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class LicenceParameterInfo
    {
        public string Parameter { get; }
        public int Max { get; }
        public int Used { get; }

        public LicenceParameterInfo(string parameter, int max, int used)
        {
            Parameter = parameter;
            Max = max;
            Used = used;
        }
    }
}
