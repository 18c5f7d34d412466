/*
 * Serializable [Flags] channel event kinds. All = 0x0FFFFFFF sets the low 28 bits, which cover
 * Alarm and UnifiedLog.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Flags]
    public enum ChannelEventTypes
    {
        None      = 0,
        Alarm     = 1,
        UnifiedLog= 2,
        All       = 0x0FFFFFFF
    }
}
