/*
 * Disposable per-frame metadata: source Guid, capture time, completeness flag and encoding format.
 */
using System;
using Gardalor;

public interface IFrameMetadata : IDisposable, IReferencedData
{
    Guid SourceId { get; }
    DateTime CaptureTime { get; }
    bool IsComplete { get; }
    FrameEncodingFormats EncodingFormat { get; }
}
