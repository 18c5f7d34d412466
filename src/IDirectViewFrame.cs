using System;
using System.Windows;
using Gardalor;
using Gardalor.DirectView.Base;

/// <summary>
/// Реализация Direct View.
/// </summary>
public interface IDirectViewFrame : IDisposable, IReferencedData, IVideoFrame2, IFrameReference, IFrameInfo
{
    /// <summary>
    /// Получить экранный буффер.
    /// </summary>
    /// <returns>Экранный буффер.</returns>
    IDirectViewDeviceBuffer GetDirectViewBuffer(Int32Rect viewPortRect);
}
