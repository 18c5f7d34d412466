/*
 * Writes a message as a series of parts. The serializer splits the message, the byte transform
 * encodes each piece, and every piece is written, in serializer order, behind a boundary and
 * Content-Length header built by NetworkHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class FrameWriter : IDisposable
{
    private readonly FrameSerializerBase _frameSerializer;
    private readonly ByteTransformBase _byteTransform;
    private readonly Stream _outputStream;

    public FrameWriter(
        Stream outputStream,
        FrameSerializerBase frameSerializer,
        ByteTransformBase byteTransform)
    {
        _outputStream = outputStream;
        _frameSerializer = frameSerializer;
        _byteTransform = byteTransform;
    }

    public void WriteMessage(object message)
    {
        var parts = _frameSerializer.Serialize(message);
        var encodedParts = new List<Gardalor.ReusableArray<byte>>();
        // All parts are encoded before any byte is written, so a failing Encode leaves nothing of
        // this message on the stream.
        foreach (var part in parts)
            encodedParts.Add(_byteTransform.Encode(part));

        foreach (var part in encodedParts)
        {
            var header = NetworkHelper.BuildPartHeader(part);
            // Header and payload are joined so each part goes out in a single Write call.
            var buffer = new byte[header.Length + part.Length];
            Buffer.BlockCopy(header, 0, buffer, 0, header.Length);
            Buffer.BlockCopy(part.Data, part.Offset, buffer, header.Length, part.Length);
            _outputStream.Write(buffer, 0, buffer.Length);
        }
    }

    public void Close()
    {
        Dispose();
    }

    public void Dispose()
    {
        _outputStream.Dispose();
    }
}
