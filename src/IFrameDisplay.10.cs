/*
 * Two display paths for a timed frame: a decoded-pixel pointer with size, stride and format, or a
 * device buffer; each returns a bool.
 */
using Gardalor.DirectView.Base;
using System;

public interface IFrameDisplay
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr);
    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
