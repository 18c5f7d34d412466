/*
 * Disposable frame reference exposing source id, timestamp, validity and encoding format.
 */
using System;
using Gardalor;

public interface IReferencedFrame : IDisposable, IReferencedData
{
    Guid SourceId { get; }
    DateTime TimeStamp { get; }
    bool IsValid { get; }
    FrameEncodingFormats EncodingFormat { get; }
}
