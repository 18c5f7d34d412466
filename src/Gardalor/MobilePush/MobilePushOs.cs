/*
 * Serializable mobile OS for pushes; iOSDebug, at 3, is a separate value from Ios at 0.
 */
using System;

namespace Gardalor.MobilePush
{
    [Serializable]
    [GardalorSerializable]
    public enum MobilePushOs
    {
        Ios       = 0,
        Android   = 1,
        WindowPhone       = 2,
        iOSDebug = 3
    }
}
