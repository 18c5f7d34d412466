/*
 * Serializable kind of I/O point: Sensor 0 or Relay 1.
 */
using System;

namespace Gardalor.Gis
{
    [Serializable]
    public enum IoType
    {
        Sensor = 0,
        Relay  = 1
    }
}
