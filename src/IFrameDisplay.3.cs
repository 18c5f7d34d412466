/*
 * Display target that takes a frame either as raw bytes at a pointer, with size, stride and pixel
 * format, or as a device-buffer texture, and reports a bool.
 */
using System;
using Gardalor;
using Gardalor.DirectView.Base;

public interface IFrameDisplay
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr);
    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
