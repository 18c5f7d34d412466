/*
 * A reference-tracked video frame that hands out a direct-view device buffer for a given integer
 * WPF viewport rectangle.
 */
using Gardalor;
using Gardalor.DirectView.Base;
using System;
using System.Windows;

public interface IDirectViewSource : IDisposable, IReferencedData, IVideoFrame, IReferencedFrame, IDirectViewBase
{
    IDirectViewDeviceBuffer GetDirectViewBuffer(Int32Rect viewPortRect);
}
