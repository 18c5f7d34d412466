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
    public abstract List<ReusableArray<byte>> SerializeToChunks(object p0);

    public abstract int GetPieceCount(ReusableArray<byte> p0);

    public abstract object DeserializeFromChunks(List<ReusableArray<byte>> p0);
}

public class FramePayloadCodec : PayloadCodec
{
    public override List<ReusableArray<byte>> SerializeToChunks(object a)
    {
        var b = new List<ReusableArray<byte>>();
        RawFrameWrapper f;
        try
        {
            var g = a as FrameRef;
            if (g != null)
            {
                a = g.FrameWrapper;
            }
            var h = a as RawFrameWrapper;
            if (h != null)
            {
                b.Add(RawFrameSerializer.Serialize(h));
            }
            else
            {
                using (var i = new MemoryStream())
                {
                    SerializationHelper.Serialize(i, a);
                    b.Add(new ReusableArray<byte>(i.ToArray()));
                }
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception j)
        {
            ErrorLogger.LogException(j, "");
            throw;
        }

        f = a as RawFrameWrapper;
        if (f != null)
        {
            b.Add(((ReusableReferencedBytes) f.UndecodedRefData).GetReusableArray());
        }
        if (b.Count > 0)
		{
            return b;
		}
		else
		{
            return null;
		}

    }

    public override int GetPieceCount(ReusableArray<byte> a)
    {
        LargePayloadWrapper b;
        if (RawFrameSerializer.IsSerializedFrame(a))
        {
            _decodedObject = RawFrameSerializer.Deserialize(a);
        }
        else
        {
            using (var e = new MemoryStream(a.Data, a.Offset, a.Length))
            {
                _decodedObject = SerializationHelper.Deserialize<object>(e);
            }
        }

        if (_decodedObject is RawFrameWrapper)
        { return 1; }

        b = _decodedObject as LargePayloadWrapper;
        if (b != null)
        {
            return b.PiecesCount;
        }
        return 0;
    }

    public override object DeserializeFromChunks(List<ReusableArray<byte>> a)
    {
        var b = _decodedObject as RawFrameWrapper;
        if (b != null)
        {
            b.UndecodedRefData = new ReusableReferencedBytes(a[0]);
        }
        else if (_decodedObject is LargePayloadWrapper)
        {
            var c = new byte[a.Sum(x => x.Length)];
            var d = 0;
            foreach (var e in a)
            {
                Buffer.BlockCopy(e.Data, e.Offset, c, d, e.Length);
                d += e.Length;
            }

            return SerializationHelper.TryDeserialize(c);
        }
        return _decodedObject;
    }

    private object _decodedObject;
}

public class PayloadReader : IDisposable
{
    public PayloadReader(
        Stream a,
        PayloadCodec b,
        ByteArrayTransformer c)
    {
        _stream = a;
        _codec = b;
        _transformer = c;
        _frameReader = new PooledFrameReader(a);
    }

    public object ReadPayload()
    {
        var b = _frameReader.ReadFrame();
        if (b == null)
        {
            return null;
        }

        b = _transformer.Decode(b);
        var c = _codec.GetPieceCount(b);
        _pieces.Clear();
        b.DelConsumers(1);
        for (var d = 0;
             d < c;
             d++)
        {
            b = _frameReader.ReadFrame();
            if (b == null)
            {
                return null;
            }

            _pieces.Add(_transformer.Decode(b));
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
        Stream a,
        PayloadCodec b,
        ByteArrayTransformer c)
    {
        _stream = a;
        _codec = b;
        _transformer = c;
    }

    public void WritePayload(object a)
    {
        var b = _codec.SerializeToChunks(a);
        var c = new List<ReusableArray<byte>>();
        for (var d = 0;
             d < b.Count;
             d++)
        {
            c.Add(_transformer.Encode(b[d]));
        }

        for (var e = 0;
             e < c.Count;
             e++)
        {
            var g = UrlBuilder.BuildHeader(c[e]);
            var h = new byte[g.Length + c[e].Length];
            Buffer.BlockCopy(g, 0, h, 0, g.Length);
            Buffer.BlockCopy(c[e].Data, c[e].Offset, h, g.Length, c[e].Length);
            _stream.Write(h, 0, h.Length);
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
