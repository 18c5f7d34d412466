/*
 * Shows a frame either from decoded bytes at a pointer, described by width, height, stride and
 * pixel format, or from a device buffer. Both calls return a bool.
 */
using Gardalor;
using Gardalor.DirectView.Base;
using System;

public interface IFrameDisplay
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr);
    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
