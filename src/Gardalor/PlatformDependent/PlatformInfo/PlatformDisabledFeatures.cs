/*
 * 64-bit [Flags] mask of features disabled on a platform. None, at 0, disables nothing, and All
 * sets every bit.
 */
using System;

namespace Gardalor.PlatformDependent.PlatformInfo
{
    [Flags]
    public enum PlatformDisabledFeatures : UInt64
    {
        None                          = 0,
        Tracking                      = 1 << 0,
        FaceRecognitionVisitorStatistics  = 1 << 1,
        PeoplesCounter                = 1 << 2,
        FaceRecognitionComplete       = 1 << 3,
        PlateRecognitionVit           = 1 << 4,
        PlateRecognitionAutoMarshal   = 1 << 5,
        FaceRecognitionLight          = 1 << 6,
        AbandonedObjects              = 1 << 7,
        InteractiveSearch             = 1 << 8,
        FishEye                       = 1 << 9,
        SoundDetector                 = 1 << 10,
        FaceDetector                  = 1 << 11,
        SmokeFireDetector             = 1 << 12,
        HeatMap                       = 1 << 13,
        CrowdCounter                  = 1 << 14,
        ActivityMonitoring             = 1 << 16,
        QueueCounter                   = 1 << 17,
        AutoZoom                       = 1 << 18,
        TamperingDetector              = 1 << 19,
        HardHatDetector                = 1 << 20,
        ShelfFullness                  = 1 << 21,
        Multicast                    = 1 << 22,
        OnvifServer                  = 1 << 23,
        NetworkDisks                 = 1 << 24,
        Watchdog                     = 1 << 25,
        ServersAutoUpdate            = 1 << 26,
        ClientsAutoUpdate            = 1 << 27,
        PeoplesCounter3D             = 1 << 28,
        OrionPlugin                  = 1 << 29,
        SiemensPlugin                = 1 << 30,
        /// <summary>
        /// 1u is needed here: 1 &lt;&lt; 31 as an int is int.MinValue, a negative constant that
        /// cannot convert to the UInt64 base type.
        /// </summary>
        AndromedaPlugin              = 1u << 31,
        /// <summary>
        /// From bit 32 on, the shift must be done in ulong. An int shift count is masked to 5 bits,
        /// so 1 &lt;&lt; 32 equals 1 and would collide with Tracking.
        /// </summary>
        RusGuardPlugin               = 1UL << 32,
        GyrfalconPlugin              = 1UL << 33,
        RayPlugin                    = 1UL << 34,
        HoneywellProWatchPlugin      = 1UL << 35,
        ParsecPlugin                 = 1UL << 36,
        ExternalSystemSync           = 1UL << 37,
        OrionModulePlugin            = 1UL << 38,
        PaxtonPlugin                 = 1UL << 39,
        PosTerminalPlugin            = 1UL << 40,
        /// <summary>
        /// All also sets bits that no member names, so it is not the OR of the named features.
        /// HasFlag(All) is true only when every bit is set.
        /// </summary>
        All                            = 0xFFFFFFFFFFFFFFFF
    }
}
