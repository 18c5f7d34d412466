/*
 * Video frame contract that adds raw byte access, bitmap conversion and duplication to
 * IVideoFrame.
 */
using System;
using System.Drawing;
using Gardalor;

public interface ISharedVideoFrame : IDisposable, IReferencedData, IFrameBase, IDataHandle, IVideoFrame
{
    IUnsafeBytes GetRawBytes();

    Bitmap ToBitmap();

    ISharedVideoFrame Duplicate();
}
