using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public abstract class PayloadCodec
{
    public abstract List<ReusableArray<byte>> SerializeToChunks(object payload);

    public abstract int GetPieceCount(ReusableArray<byte> piece);

    public abstract object DeserializeFromChunks(List<ReusableArray<byte>> pieces);
}

public class FramePayloadCodec : PayloadCodec
{
    public override List<ReusableArray<byte>> SerializeToChunks(object payload)
    {
        var pieces = new List<ReusableArray<byte>>();
        RawFrameWrapper undecodedFrame;
        try
        {
            var frameRef = payload as FrameRef;
            if (frameRef != null)
            {
                payload = frameRef.FrameWrapper;
            }
            var rawFrame = payload as RawFrameWrapper;
            if (rawFrame != null)
            {
                pieces.Add(RawFrameSerializer.Serialize(rawFrame));
            }
            else
            {
                using (var memoryStream = new MemoryStream())
                {
                    SerializationHelper.Serialize(memoryStream, payload);
                    pieces.Add(new ReusableArray<byte>(memoryStream.ToArray()));
                }
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "");
            throw;
        }

        undecodedFrame = payload as RawFrameWrapper;
        if (undecodedFrame != null)
        {
            pieces.Add(((ReusableReferencedBytes) undecodedFrame.UndecodedRefData).GetReusableArray());
        }
        if (pieces.Count > 0)
		{
            return pieces;
		}
		else
		{
            return null;
		}

    }

    public override int GetPieceCount(ReusableArray<byte> piece)
    {
        LargePayloadWrapper largePayload;
        if (RawFrameSerializer.IsSerializedFrame(piece))
        {
            _decodedObject = RawFrameSerializer.Deserialize(piece);
        }
        else
        {
            using (var memoryStream = new MemoryStream(piece.Data, piece.Offset, piece.Length))
            {
                _decodedObject = SerializationHelper.Deserialize<object>(memoryStream, new PayloadTypeBinder());
            }
        }

        if (_decodedObject is RawFrameWrapper)
        { return 1; }

        largePayload = _decodedObject as LargePayloadWrapper;
        if (largePayload != null)
        {
            return largePayload.PiecesCount;
        }
        return 0;
    }

    public override object DeserializeFromChunks(List<ReusableArray<byte>> pieces)
    {
        var rawFrame = _decodedObject as RawFrameWrapper;
        if (rawFrame != null)
        {
            rawFrame.UndecodedRefData = new ReusableReferencedBytes(pieces[0]);
        }
        else if (_decodedObject is LargePayloadWrapper)
        {
            var bytes = new byte[pieces.Sum(x => x.Length)];
            var offset = 0;
            foreach (var piece in pieces)
            {
                Buffer.BlockCopy(piece.Data, piece.Offset, bytes, offset, piece.Length);
                offset += piece.Length;
            }

            return SerializationHelper.TryDeserialize(bytes, new PayloadTypeBinder());
        }
        return _decodedObject;
    }

    private object _decodedObject;
}

public class PayloadReader : IDisposable
{
    public PayloadReader(
        Stream stream,
        PayloadCodec codec,
        ByteArrayTransformer transformer)
    {
        _stream = stream;
        _codec = codec;
        _transformer = transformer;
        _frameReader = new PooledFrameReader(stream);
    }

    public object ReadPayload()
    {
        var piece = _frameReader.ReadFrame();
        if (piece == null)
        {
            return null;
        }

        piece = _transformer.Decode(piece);
        var pieceCount = _codec.GetPieceCount(piece);
        _pieces.Clear();
        piece.DelConsumers(1);
        for (var i = 0;
             i < pieceCount;
             i++)
        {
            piece = _frameReader.ReadFrame();
            if (piece == null)
            {
                return null;
            }

            _pieces.Add(_transformer.Decode(piece));
        }

        return _codec.DeserializeFromChunks(_pieces);
    }

    public void Close()
    {
        Dispose();
    }

    public void Dispose()
    {
        _stream.Close();
    }

    private readonly Stream _stream;
    private readonly PayloadCodec _codec;
    private readonly ByteArrayTransformer _transformer;
    private readonly PooledFrameReader _frameReader;
    private readonly List<ReusableArray<byte>> _pieces = new List<ReusableArray<byte>>();
}

public class PayloadWriter : IDisposable
{
    public PayloadWriter(
        Stream stream,
        PayloadCodec codec,
        ByteArrayTransformer transformer)
    {
        _stream = stream;
        _codec = codec;
        _transformer = transformer;
    }

    public void WritePayload(object payload)
    {
        var pieces = _codec.SerializeToChunks(payload);
        var encodedPieces = new List<ReusableArray<byte>>();
        for (var i = 0;
             i < pieces.Count;
             i++)
        {
            encodedPieces.Add(_transformer.Encode(pieces[i]));
        }

        for (var j = 0;
             j < encodedPieces.Count;
             j++)
        {
            var header = UrlBuilder.BuildHeader(encodedPieces[j]);
            var part = new byte[header.Length + encodedPieces[j].Length];
            Buffer.BlockCopy(header, 0, part, 0, header.Length);
            Buffer.BlockCopy(encodedPieces[j].Data, encodedPieces[j].Offset, part, header.Length, encodedPieces[j].Length);
            _stream.Write(part, 0, part.Length);
        }
    }

    public void Close()
    {
        Dispose();
    }

    public void Dispose()
    {
        _stream.Dispose();
    }

    private readonly PayloadCodec _codec;
    private readonly ByteArrayTransformer _transformer;
    private readonly Stream _stream;
}
