/*
 * Disposable, referenced decoded frame that gives its source id, timestamp, key-frame flag and
 * encoding format.
 */
using System;
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IDecodedFrame :
    IDisposable,
    IReferencedData
{
    Guid SourceId { get; }

    DateTime TimeStamp { get; }

    bool IsKeyFrame { get; }

    FrameEncodingFormats EncodingFormat { get; }
}
#pragma warning restore 1591
