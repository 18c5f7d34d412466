/*
 * Disposable shared-memory video frame offering unsafe byte access, Bitmap conversion and Clone2;
 * it is also an IDirectViewBase.
 */
using System;

public interface ISharedMemoryVideoFrame : IDisposable, Gardalor.IReferencedData, IVideoFrame, IReferencedFrame, IDirectViewBase
{
    Gardalor.IUnsafeBytes GetUnsafeBytes();
    System.Drawing.Bitmap ToBitmap();
    ISharedMemoryVideoFrame Clone2();
}
