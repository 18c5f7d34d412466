/*
 * Video frame that reports whether it is editable, creates editable copies, checks compatibility
 * with a display and produces a frame through a metadata transformer.
 */
using System;
using Gardalor;

public interface IMutableVideoFrame : IDisposable, IReferencedData, IVideoFrame, IFrameMetadata
{
    bool IsEditable { get; }
    IMutableVideoFrame CreateEditableCopy();
    bool IsCompatibleWith(IFrameDisplay display);
    IMutableVideoFrame WithMetadata(IFrameTransformer transformer);
}
