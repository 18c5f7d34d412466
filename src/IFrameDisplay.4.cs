/*
 * Displays a frame stamped with UTC time, either from a device buffer or from a native pointer to
 * decoded pixels described by width, height, stride and format. Both methods return a bool.
 */
using System;
using Gardalor;
using Gardalor.DirectView.Base;

public interface IFrameDisplay
{
    bool DisplayTexture(DateTime frameTimeUtc,
        IDirectViewDeviceBuffer directViewDeviceBuffer);
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight,
        int frameStride, McPixelFormats frameFormat, nint decodedBytesPtr);
}
