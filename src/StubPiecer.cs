using System.IO;
using System.Linq;
using System.Collections.Generic;

using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public abstract class StubPiecer
{
    /// <summary>
    /// Разбивает на части передаваемый потоком массив данных.
    /// Возвращается список массивов байт: каждый из них содержит определённую часть,
    /// либо не содержит данных в случае объекта, содержащего сторонние данные.
    /// Если объект невозможно разбить на части, то список пуст или равен нулю (null).
    /// Ошибки приводят к возникновению исключения.
    /// </summary>
    public abstract List<ReusableArray<byte>> Serialize(object entityData);

    /// <summary>
    /// Возвращает количество частей в массиве указанных данных. Ошибки приводят к возникновению исключения.
    /// </summary>
    public abstract int Deserialize(ReusableArray<byte> data);

    /// <summary>
    /// Создает объект из каждой пришедшей ему со стороннего потока массива данных. Ошибки приводят к возникновению исключения.
    /// </summary>
    public abstract object AttachFrameWrapper(List<ReusableArray<byte>> composedData);
}

public class RealTimeFrameSerializer : StubPiecer
{
    /// <summary>
    /// Части сообщения
    /// </summary>
    private object PiecesWrapper { get; set; }

    /// <summary>
    /// Запаковывание потоком данных.
    /// </summary>
    public override List<ReusableArray<byte>> Serialize(object entityData)
    {
        var result = new List<ReusableArray<byte>>();

        try
        {
            var reference = entityData as FrameRef;
            if (reference != null)
                entityData = reference.FrameWrapper;

            if (entityData is RawFrameWrapper rawFrame)
                result.Add(RawFrameSerializer.Serialize(rawFrame));
            else
            {
                using (var stream = new MemoryStream())
                {
                    BinarySerializer.Serialize(stream, entityData);
                    result.Add(new ReusableArray<byte>(stream.ToArray()));
                }
            }
        }
        catch (System.Threading.ThreadAbortException) { }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, "");
            throw;
        }

        var raw = entityData as RawFrameWrapper;
        if (raw != null)
        {
            var undecodedRefData = (ReusableReferencedBytes) raw.UndecodedRefData;
            result.Add(undecodedRefData.GetReusableArray());
        }

        return result.Count > 0 ? result : null;
    }

    /// <summary>
    /// Возвращает количество массивов непосредственных данных, перенесённых объектом.
    /// </summary>
    public override int Deserialize(ReusableArray<byte> data)
    {
        if (RawFrameSerializer.HasValidHeader(data))
            PiecesWrapper = RawFrameSerializer.Deserialize(data);  
        else
            using (var memoryStream = new MemoryStream(data.Data, data.Offset, data.Length))
                PiecesWrapper = BinarySerializer.Deserialize<object>(memoryStream, new PayloadTypeBinder());

        if (PiecesWrapper is RawFrameWrapper)
            return 1;

        if (PiecesWrapper is LargePayloadWrapper)
            return ((LargePayloadWrapper)PiecesWrapper).PiecesCount;

        return 0;
    }

    /// <summary>
    /// Создаёт объект из перенесённых непосредственных данных.
    /// </summary>
    public override object AttachFrameWrapper(List<ReusableArray<byte>> composedData)
    {
        if (PiecesWrapper is RawFrameWrapper raw)
            raw.UndecodedRefData = new ReusableReferencedBytes(composedData[0]);
        else if (PiecesWrapper is LargePayloadWrapper)
        {
            var temp = new byte[composedData.Sum(x => x.Length)];
            var offset = 0;

            foreach (var bytes in composedData)
            {
                System.Buffer.BlockCopy(bytes.Data, bytes.Offset, temp, offset, bytes.Length);
                offset += bytes.Length;
            }

            return SerializationHelper.TryDeserialize(temp, new PayloadTypeBinder());
        }

        return PiecesWrapper;
    }
}
