/*
 * Decoded image frame offering IUnsafeBytes and Bitmap access; Clone returns the same interface
 * type.
 */
using System;
using System.Drawing;
using Gardalor;

public interface IReferencedImageFrame : IDisposable, IReferencedData, IVideoFrameBuffer, IFrameMetadata, IDecodedVideoFrame
{
    IUnsafeBytes GetUnsafeBytes();
    Bitmap GetBitmap();
    IReferencedImageFrame Clone();
}
