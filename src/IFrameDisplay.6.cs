/*
 * Displays a frame either from raw decoded bytes, described by size, stride and pixel format, or
 * from a DirectView device buffer. Both paths take the frame time in UTC and return a bool.
 */
#region

using System;
using Gardalor;
using Gardalor.DirectView.Base;

#endregion

public interface IFrameDisplay
{
    /// <summary>
    /// frameStride is the byte length of one row, which can be larger than the width times the
    /// bytes per pixel because of row padding.
    /// </summary>
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride,
        McPixelFormats frameFormat, IntPtr decodedBytesPtr);

    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
