/*
 * Serializable choice of deinterlacing method. None, at 0, is the default, and the values run 0
 * through 6 with no gaps.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Gardalor.Decoders.PlatformInvoke
{
    /// <summary>
    /// Методы устранения перемежения полукадров в видеопотоке
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public enum IppDeinterlacingMethod
    {
        None            = 0,
        Duplicate       = 1,
        Blend           = 2,
        Median          = 3,
        EdgeDetect      = 4,
        MedianThreshold = 5,
        CAVT            = 6
    }
}
