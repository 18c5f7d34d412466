/*
 * Frame source that adds one thing to the frame data and reference counting of its base
 * interfaces: it hands out a device buffer for a given viewport rectangle.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.DirectView.Base;

/// <summary>
/// Устройство, отдающее необработанные кадры
/// </summary>
public interface IDirectViewSource : IDisposable, IReferencedData, IVideoFrame, IReferencedFrame, IFrameInfo {

    IDirectViewDeviceBuffer GetDirectViewBuffer(Int32Rect viewPortRect);
}
