/*
 * Shows a frame either from decoded bytes at a native pointer or from a device buffer.
 */
using System;
using Gardalor;
using Gardalor.DirectView.Base;

public interface IFrameDisplay
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, nint decodedBytesPtr);

    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
