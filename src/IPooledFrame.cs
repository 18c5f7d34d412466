/*
 * Pooled video frame exposing unsafe bytes, a Bitmap, and Clone2, which returns another
 * IPooledFrame.
 */
using System;
using System.Drawing;
using Gardalor;

public interface IPooledFrame : IDisposable, IReferencedData, IVideoFrame, IMutableVideoFrame, IFrameMetadata
{
    IUnsafeBytes GetUnsafeBytes();
    Bitmap GetBitmap();
    IPooledFrame Clone2();
}
