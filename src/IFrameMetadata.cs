/*
 * Disposable, referenced frame data exposing channel, timestamp, key-frame flag and encoding
 * format.
 */
using System;
using Gardalor;

public interface IFrameMetadata : IDisposable, IReferencedData
{
    Guid ChannelId { get; }
    DateTime Timestamp { get; }
    bool IsKeyFrame { get; }
    FrameEncodingFormats EncodingFormat { get; }
}
