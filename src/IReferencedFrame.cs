using System;
using System.Drawing;
using Gardalor;

/// <summary>
/// Frame that can be checked against a display and combined with a transformer into a new frame.
/// </summary>
public interface ITransformableFrame : IDisposable, IReferencedData, IVideoFrame, IEncodedFrame
{
    bool IsDirty { get; }
    ITransformableFrame Clone();
    /// <summary>
    /// Tells whether this frame can go to the given display as it is.
    /// </summary>
    bool IsCompatibleWith(IFrameDisplay display);
    ITransformableFrame Combine(IFrameTransformer transformer);
}

/// <summary>
/// Referenced frame whose bytes can be reached without copying through IUnsafeBytes.
/// </summary>
public interface IReferencedFrame : IDisposable, IReferencedData, IVideoFrame, IEncodedFrame, ITransformableFrame
{
    IUnsafeBytes GetUnsafeBytes();
    Bitmap GetBitmap();
    /// <summary>
    /// Clone2 exists because Clone is already declared by ITransformableFrame with a different
    /// return type.
    /// </summary>
    IReferencedFrame Clone2();
}
