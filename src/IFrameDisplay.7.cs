/*
 * Display target that accepts either a raw decoded buffer, described by width, height, stride and
 * pixel format, or a device buffer, each stamped with a UTC frame time.
 */
using System;

using Gardalor;
using Gardalor.DirectView.Base;

public interface IFrameDisplay
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr);

    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
