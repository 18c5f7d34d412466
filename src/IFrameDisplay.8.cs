/*
 * Shows a timestamped frame either from decoded bytes at a native pointer or from a device buffer;
 * each path returns a bool.
 */
using Gardalor;
using Gardalor.DirectView.Base;
using System;

public interface IFrameDisplay
{
    /// <summary>
    /// The pointer carries no size of its own, so width, height, stride and pixel format must
    /// describe the memory it points to.
    /// </summary>
    bool DisplayBytes(
        DateTime frameTimeUtc,
        int frameWidth,
        int frameHeight,
        int frameStride,
        McPixelFormats frameFormat,
        nint decodedBytesPtr);

    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
