/*
 * Reads framed messages from a stream. The first chunk of each message goes through the byte
 * transform and then to the serializer, which returns how many further chunks to read. Those
 * chunks are decoded and handed to ComposeFrame. The serializer keeps state between Deserialize
 * and ComposeFrame, so the two calls must stay paired and in order. ReadRawBytes skips both
 * decoding and serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;

public class FrameReader : IDisposable
{
    private readonly Stream _contentStream;
    private readonly FrameSerializerBase _frameSerializer;
    private readonly ByteTransformBase _byteTransform;
    private readonly BufferedReader _multipartStreamReader;
    /// <summary>
    /// Reused for every message and cleared once the header chunk is parsed, so the list given to
    /// ComposeFrame is valid only until the next ReadMessage.
    /// </summary>
    private readonly List<Gardalor.ReusableArray<byte>> _chunks = new List<Gardalor.ReusableArray<byte>>();

    public FrameReader(
        Stream contentStream,
        FrameSerializerBase frameSerializer,
        ByteTransformBase byteTransform)
    {
        _contentStream = contentStream;
        _frameSerializer = frameSerializer;
        _byteTransform = byteTransform;
        _multipartStreamReader = new BufferedReader(contentStream);
    }

    public object ReadMessage()
    {
        var chunk = _multipartStreamReader.ReadChunk();

        // A null chunk ends reading. If a message stops partway after its header, the call also
        // returns null and drops the parts already read.
        if (chunk == null)
            return null;
        chunk = _byteTransform.Decode(chunk);
        var partCount = _frameSerializer.Deserialize(chunk);
        _chunks.Clear();
        chunk.DelConsumers(1);

        for (var i = 0; i < partCount; i++)
        {
            chunk = _multipartStreamReader.ReadChunk();
            if (chunk == null)
                return null;
            _chunks.Add(_byteTransform.Decode(chunk));
        }

        return _frameSerializer.ComposeFrame(_chunks);
    }

    public byte[] ReadRawBytes()
    {
        var chunk = _multipartStreamReader.ReadChunk();

        if (chunk == null)
            return null;

        // Copies just the chunk's Offset and Length slice into a fresh array, without decoding it.
        using (var memStream = new MemoryStream(chunk.Data, chunk.Offset, chunk.Length))
        {
            return memStream.ToArray();
        }
    }

    public void Close()
    {
        Dispose();
    }
    public void Dispose()
    {
        _contentStream.Close();
    }
}
