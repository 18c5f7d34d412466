/*
 * Display target that takes a frame either as raw pixel bytes behind a pointer, with width,
 * height, stride and format, or as a device buffer. Both calls carry a UTC timestamp and return a
 * bool.
 */
using System;
using Gardalor;
using Gardalor.DirectView.Base;

public interface IFrameDisplay
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride,
        McPixelFormats frameFormat, IntPtr decodedBytesPtr);

    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
