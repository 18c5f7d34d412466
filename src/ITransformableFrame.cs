using System;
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
