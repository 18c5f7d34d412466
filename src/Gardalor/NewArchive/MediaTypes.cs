/*
 * [Flags] media kinds, so Video | Sound = 3 means both.
 */
using System;

namespace Gardalor.NewArchive
{
    [Flags]
    public enum MediaTypes
    {
        None = 0,
        Video = 1,
        Sound = 2
    }
}
