/*
 * [Flags] save targets with no 0 member; saving to both tables is 1 | 2 = 3.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.RealTimeFrameProviding
{
    [Flags]
    public enum EventSaveOptions
    {
        SaveToUnifiedLogTable = 1,
        SaveToSpecialTable    = 2
    }
}
