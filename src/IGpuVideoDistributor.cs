using System;
using System.Windows;
using Gardalor;
using DirectView = Gardalor.DirectView;

/// <summary>
/// One distributed frame is seen as referenced data, a decoded frame, an encoded frame and a
/// direct-view frame at once.
/// </summary>
public interface IGpuVideoDistributor : IDisposable, IReferencedData, IVideoFrame, IEncodedFrame, IDirectViewFrame
{
    /// <summary>
    /// The buffer is requested for a given viewport rectangle in pixels.
    /// </summary>
    DirectView.Base.IDirectViewDeviceBuffer GetDirectViewBuffer(Int32Rect viewPortRect);
}
