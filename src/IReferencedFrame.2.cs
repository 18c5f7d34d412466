/*
 * Frame contract that combines the referenced-data, video, metadata and encoded-frame interfaces,
 * and adds access to raw bytes, a Bitmap and a cloned frame.
 */
using System;
using System.Drawing;

using Gardalor;

public interface IReferencedFrame : IDisposable, IReferencedData, IVideoFrame2, IFrameMetadata, IEncodedFrame
{
    IUnsafeBytes GetBytes();

    Bitmap GetBitmap();

    IReferencedFrame CloneFrame();
}
