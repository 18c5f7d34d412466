/*
 * Video frame offering a bitmap, image data, raw payload bytes and Clone copies; disposable.
 */
using System;
using System.Drawing;
using Gardalor;

public interface IVideoFrame2 : IDisposable, IReferencedData, IVideoFrame, IEncodedFrame
{
    Bitmap GetBitmap();
    ImageData GetImageData();
    IVideoFrame2 Clone();
    byte[] Payload { get; }
}
