/*
 * Disposable, referenced encoded frame that exposes its id, timestamp, key-frame flag and encoding
 * format.
 */
using Gardalor;
using System;

public interface IEncodedFrame : IDisposable, IReferencedData
{
    Guid FrameId { get; }
    DateTime TimeStamp { get; }
    bool IsKeyFrame { get; }
    FrameEncodingFormats EncodingFormat { get; }
}
