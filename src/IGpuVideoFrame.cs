/*
 * Video frame that can hand out a DirectView device buffer for a given viewport rectangle.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.DirectView.Base;

public interface IGpuVideoFrame : IDisposable, IReferencedData, IFrameBase, IDataHandle, IVideoFrame
{
    IDirectViewDeviceBuffer GetDirectViewBuffer(Int32Rect viewPortRect);
}
