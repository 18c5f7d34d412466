/*
 * Reads frames from a stream in batches of up to maxFrames starting at offset, returning a sender
 * that may be null; HasMoreFrames reports whether frames remain.
 */
using System.IO;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;
using JetBrains.Annotations;
using Gardalor;
using System.Drawing.Imaging;

public interface IArchiveStreamReader
{
    [CanBeNull]
    IPayloadSender ReadFrames(Stream stream, int maxFrames = 5, int offset = 0);
    bool HasMoreFrames();
}
