using System.IO;

/// <summary>
/// Wraps an output stream in a queued writer: the payloads written to it are sent to the stream in
/// order, at most maxQueueSize waiting at a time.
/// </summary>
public interface IStreamFrameReader
{
    Gardalor.IPayloadWriter ReadFrame(Stream stream, int maxQueueSize, int timeout);
}
