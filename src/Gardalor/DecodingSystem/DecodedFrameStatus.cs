/*
 * Decode outcomes as [Flags] bits that combine; for example, SuccesSkipped | NoFrames = 2 | 4 = 6.
 */
using System;

namespace Gardalor.DecodingSystem
{
    [Flags]
    public enum DecodedFrameStatus
    {
        Undefined = 0,
        SuccesDecoded = 1,
        SuccesSkipped = 1 << 1,
        NoFrames = 1 << 2,
        BeforeDecodingError = 1 << 3,
        DecodingError = 1 << 4
    }
}
