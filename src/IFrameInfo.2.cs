/*
 * Disposable, referenced frame metadata: record id, creation time, key-frame flag and encoding
 * format.
 */
using System;
using Gardalor;

public interface IFrameInfo : IDisposable, IReferencedData
{
    Guid RecordId { get; }
    DateTime CreatedAt { get; }
    bool IsKeyFrame { get; }
    FrameEncodingFormats EncodingFormat { get; }
}
