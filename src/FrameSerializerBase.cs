using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Gardalor;

public abstract class FrameSerializerBase
{
    /// <summary>
    /// Сериализует объект в один или несколько массивов байт ReusableArray.
    /// </summary>
    /// <param name="obj">Объект для сериализации</param>
    /// <returns>Массивы байт ReusableArray</returns>
    public abstract List<ReusableArray<byte>> Serialize(object obj);

    /// <summary>
    /// Проверяет возможность десериализации массива ReusableArray и десериализует из него первичный объект.
    /// </summary>
    /// <param name="firstChunk">Первый Массив байт ReusableArray</param>
    /// <returns>
    /// Количество сегментов данных, которые необходимы для десериализации
    /// объекта.
    /// </returns>
    public abstract int Deserialize(ReusableArray<byte> firstChunk);

    /// <summary>
    /// Десериализует объект из массива байт ReusableArray.
    /// </summary>
    /// <param name="dataChunks">Массив байт ReusableArray</param>
    /// <returns>Десериализованный объект</returns>
    public abstract object ComposeFrame(List<ReusableArray<byte>> dataChunks);

}

/// <summary>
/// Keeps state between calls. ComposeFrame uses the object left by the last Deserialize, so one
/// instance must handle one frame at a time.
/// </summary>
public class FrameSerializer : FrameSerializerBase
{
    private object _deserializedObject;

    /// <summary>
    /// Сериализует объект в один или несколько массивов байт ReusableArray.
    /// </summary>
    /// <param name="obj">Объект для сериализации</param>
    /// <returns>Массивы байт ReusableArray</returns>
    public override List<ReusableArray<byte>> Serialize(object obj)
    {
        var d = new List<ReusableArray<byte>>();
        try
        {
            var fr = obj as FrameRef;
            if (fr != null)
            {
                obj = fr.FrameWrapper;
            }

            // A raw frame is written as two chunks: the header from RawFrameSerializer and then
            // its undecoded bytes, added below. Any other object becomes a single chunk.
            var frn = obj as RawFrameWrapper;
            if (frn != null)
            {
                d.Add(RawFrameSerializer.Serialize(frn));
            }
            else
            {
                using (var r = new MemoryStream())
                {
                    BinarySerializer.Serialize(r, obj);
                    d.Add(new ReusableArray<byte>(r.ToArray()));
                }
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (System.Exception ex)
        {
            ErrorLogger.LogException(ex, "");
            throw;
        }

        var rawData = obj as RawFrameWrapper;
        if (rawData != null)
        {
            d.Add(((ReusableReferencedBytes)rawData.UndecodedRefData).GetReusableArray());
        }

        // Callers get null instead of an empty list when nothing was serialized.
        return d.Count > 0 ? d : null;
    }

    /// <summary>
    /// Проверяет возможность десериализации массива ReusableArray и десериализует из него первичный объект.
    /// </summary>
    /// <param name="firstChunk">Первый Массив байт ReusableArray</param>
    /// <returns>
    /// Количество сегментов данных, которые необходимы для десериализации
    /// объекта.
    /// </returns>
    public override int Deserialize(ReusableArray<byte> firstChunk)
    {
        if (RawFrameSerializer.HasValidHeader(firstChunk))
        {
            _deserializedObject = RawFrameSerializer.Deserialize(firstChunk);
        }
        else
        {
            using (var r = new MemoryStream(firstChunk.Data, firstChunk.Offset, firstChunk.Length))
            {
                _deserializedObject = BinarySerializer.Deserialize<object>(r, new PayloadTypeBinder());
            }
        }

        // A raw frame needs one more chunk, its undecoded bytes. A LargePayloadWrapper needs
        // PiecesCount chunks, and any other object is complete as it is.
        if(_deserializedObject is RawFrameWrapper)
        {
            return 1;
        }

        return (_deserializedObject as LargePayloadWrapper)?.PiecesCount ?? 0;
    }

    /// <summary>
    /// Десериализует объект из массива байт ReusableArray.
    /// </summary>
    /// <param name="dataChunks">Массив байт ReusableArray</param>
    /// <returns>Десериализованный объект</returns>
    public override object ComposeFrame(List<ReusableArray<byte>> dataChunks)
    {
        var framew = _deserializedObject as RawFrameWrapper;
        if (framew != null)
        {
            framew.UndecodedRefData = new ReusableReferencedBytes(dataChunks[0]);
        }
        else if (_deserializedObject is LargePayloadWrapper)
        {
            // Joins the chunks in order into one buffer. For example, chunks of 4 and 6 bytes give
            // a 10-byte array, with the second chunk starting at offset 4.
            var bytes = new byte[dataChunks.Sum(x => x.Length)];
            var bytesOffset = 0;
            foreach (var chunk in dataChunks)
            {
                Buffer.BlockCopy(chunk.Data, chunk.Offset, bytes, bytesOffset, chunk.Length);
                bytesOffset += chunk.Length;
            }
            return SerializationHelper.TryDeserialize(bytes, new PayloadTypeBinder());
        }

        return _deserializedObject;
    }

}
