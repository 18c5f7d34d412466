using System;
using System.IO;
using Gardalor.RealTimeFrameProviding;

public interface IFrameWriterStream
{
    bool TryWriteAsync(RawFrameWrapper frame);
    /// <summary>
    /// This overload also reports bytesForWriting through an out value.
    /// </summary>
    bool TryWriteAsync(RawFrameWrapper frame, out int bytesForWriting);
}
