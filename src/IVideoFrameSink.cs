/*
 * Shows a UTC-stamped frame from raw bytes with size, stride and format, or from a device buffer.
 */
using System;
using Gardalor;
using Gardalor.DirectView.Base;

public interface IVideoFrameSink
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr);

    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
