/*
 * Flags for the image kinds a video request needs; bits combine, so SmallImage | GpuImage is 5.
 */
namespace Gardalor {
    using System;

    [Serializable]
    [GardalorSerializable]
    [Flags]
    public enum VideoRequiredTypes {
        None = 0,
        SmallImage = 1,
        OriginalImage = 2,
        GpuImage = 4,
    }
}
