using System;
using Gardalor;

public interface IMediaFrame : IDisposable, IReferencedData
{
    Guid SourceId { get; }
    DateTime Timestamp { get; }
    bool IsKeyFrame { get; }
    FrameEncodingFormats Encoding { get; }
}
