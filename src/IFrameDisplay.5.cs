/*
 * Contract that shows one frame at a given UTC time through one of two paths. DisplayBytes takes
 * decoded pixels by pointer together with size, stride and format. DisplayTexture takes a device
 * buffer.
 */
using System;

using Gardalor;
using Gardalor.DirectView.Base;

public interface IFrameDisplay
{
	bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr);

	bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}
