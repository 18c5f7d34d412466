/*
 * Decoded video frame contract that hands out a DirectView device buffer for a viewport rectangle.
 */
using Gardalor.DirectView.Base;
using Gardalor;
using System;

public interface IGpuDecodedFrame : IDisposable, Gardalor.IReferencedData, IVideoFrame2, IFrameMetadata, IVideoFrame
{
    IDirectViewDeviceBuffer GetDirectViewBuffer(System.Windows.Int32Rect viewPortRect);
}
