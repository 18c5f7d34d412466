/*
 * Decoded, referenced frame that can also hand out a device buffer for a given viewport rectangle.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.DirectView.Base;

public interface IGpuDirectViewFrame : IDisposable, IReferencedData, IFrameData, IDecodedFrame, IReferencedFrame
{
    IDirectViewDeviceBuffer GetDirectViewBuffer(Int32Rect viewPortRect);
}
