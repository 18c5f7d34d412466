/*
 * Disposable decoded video frame that converts to a Bitmap or ImageData, exposes its bytes, and
 * can be cloned.
 */
using System;

public interface IDecodedVideoFrame : IDisposable, Gardalor.IReferencedData, IVideoFrame, IReferencedFrame
{
    System.Drawing.Bitmap ToBitmap();
    Gardalor.ImageData ToImageData();
    IDecodedVideoFrame Clone();
    byte[] Data { get; }
}
