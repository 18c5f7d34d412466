/*
 * Disposable decoded video frame readable as a Bitmap, as ImageData or as raw bytes; Clone returns
 * another IDecodedFrame.
 */
using System;
using System.Drawing;
using Gardalor;

public interface IDecodedFrame : IDisposable, IReferencedData, IVideoFrameBuffer, IFrameMetadata
{
    Bitmap GetBitmap( );
    ImageData GetImageData();
    IDecodedFrame Clone();
    byte[] RawBytes { get; }
}
