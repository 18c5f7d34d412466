/*
 * Frame combining referenced, encoded and transformable frame roles, exposing unsafe bytes, a
 * bitmap and Clone2 copies.
 */
using System;
using System.Drawing;
using Gardalor;


public interface IReferencedFrame : IDisposable, IReferencedData, IVideoFrame, IEncodedFrame, ITransformableFrame
{
    IUnsafeBytes GetUnsafeBytes();
    Bitmap GetBitmap();
    IReferencedFrame Clone2();
}
