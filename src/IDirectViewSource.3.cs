/*
 * Disposable, referenced video frame with metadata and a viewport. It yields a direct-view device
 * buffer for a given viewport rectangle.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.DirectView.Base;

public interface IDirectViewSource : IDisposable, IReferencedData, IVideoFrame, IFrameMetadata, IViewportFrame
{
    IDirectViewDeviceBuffer GetDirectViewBuffer(Int32Rect viewPortRect);
}
