/*
 * Decoded video frame that may be a texture and can be cloned, copied into an IFrameDisplay or
 * passed through an IFrameTransformer.
 */
using System;

public interface IDecodedVideoFrame : IDisposable, Gardalor.IReferencedData,
    IVideoFrameBuffer, IFrameMetadata
{
    bool IsTexture { get; }
    IDecodedVideoFrame CloneFrame();
    bool TryCopyTo(IFrameDisplay display);
    IDecodedVideoFrame Transform(IFrameTransformer transformer);
}
