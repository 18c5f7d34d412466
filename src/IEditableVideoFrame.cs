using System;
using Gardalor;

public interface IEditableVideoFrame : IDisposable, IReferencedData, IVideoFrame, IFrameMetadata
{
    Boolean IsWritable { get; }
    IEditableVideoFrame Duplicate();
    Boolean TryApply(IFrameDisplay display);
    IEditableVideoFrame WithOverlay(IFrameTransformer transformer);
}
