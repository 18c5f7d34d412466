using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

using static Gardalor.Util.SerializationHelper;


/// <summary>
/// Умеет сериализовать и десериализовать объекты от запроса и ответа в формат на отправку
/// </summary>
public abstract class PayloadCodec
{
	/// <summary>
	/// Подготовка сообщения к отправке
	/// </summary>
	/// <param name="source">Сообщение</param>
	/// <returns>Подготовленные к отправке данные</returns>
	public abstract ReusableArray<byte> Encode(ReusableArray<byte> source);

	/// <summary>
	/// Подготовка полученного сообщения к обработке
	/// </summary>
	/// <param name="source">Сообщение</param>
	/// <returns>Подготовленные к обработке данные</returns>
	public abstract ReusableArray<byte> Decode(ReusableArray<byte> source);
}

public class IdentityPayloadCodec : PayloadCodec
{
	public override ReusableArray<byte> Encode(ReusableArray<byte> source) => source;

	public override ReusableArray<byte> Decode(ReusableArray<byte> source) => source;
}

/// <summary>
/// Умеет сериализовать и десериализовать объекты от запроса и ответа
/// </summary>
public abstract class FrameSplitter
{
	/// <summary>
	/// Представить объект в виде набора массивов байт, которые не копируются при сериализации
	/// </summary>
	/// <param name="objectToSerialize">Сериализуемый объект</param>
	/// <returns>Образовавшиеся массивы байт</returns>
	public abstract List<ReusableArray<byte>> Split(object objectToSerialize);

	/// <summary>
	/// Представить массив байт в виде законченного объекта
	/// </summary>
	/// <param name="data">Массив байт для десериализации, которого затем должны последовать десериализуемые массивы байт, не копируемые при сериализации</param>
	/// <returns>Количество образованных массивов байт, которые не должны копироваться при сериализации</returns>
	public abstract int GetPieceCount(ReusableArray<byte> data);

	/// <summary>
	/// Представить дополнительные массивы байт объекту
	/// </summary>
	/// <param name="data">Массив байт для десериализации</param>
	/// <returns>Неуплотняемый набор данных</returns>
	public abstract object Assemble(List<ReusableArray<byte>> data);
}

public class RawFrameSplitter : FrameSplitter
{
	object _constructor;
	public override List<ReusableArray<byte>> Split(object source)
	{
		var serialized = new List<ReusableArray<byte>>();

		try
		{
			if (source is FrameRef fr)
				source = fr.FrameWrapper;

			if (source is RawFrameWrapper)
				serialized.Add(FrameSerializer.Serialize((RawFrameWrapper)source));
			else
			{
				using (MemoryStream mem = new MemoryStream())
				{
					BinarySerializer.Serialize(mem, source);
					serialized.Add(new ReusableArray<byte>(mem.ToArray()));
				}
			}
		}
		catch (System.Threading.ThreadAbortException)
		{
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "");
			throw;
		}
		

		if(source is RawFrameWrapper)
			serialized.Add(((ReusableReferencedBytes)((RawFrameWrapper)source).UndecodedRefData).GetReusableArray());

		if (serialized.Count > 0)
			return serialized;
		else
			return null;
	}
	public override int GetPieceCount(ReusableArray<byte> data)
	{
		if (FrameSerializer.HasValidHeader(data))
			_constructor = FrameSerializer.Deserialize(data);
		else
			using (MemoryStream mem = new MemoryStream(data.Data, data.Offset, data.Length))
				_constructor = BinarySerializer.Deserialize<object>(mem);

		if (_constructor is RawFrameWrapper)
			return 1;

		if (_constructor is LargePayloadWrapper)
			return ((LargePayloadWrapper)_constructor).PiecesCount;

		return 0;
	}
	public override object Assemble(List<ReusableArray<byte>> more)
	{
		if (_constructor is RawFrameWrapper)
			((RawFrameWrapper)_constructor).UndecodedRefData = new ReusableReferencedBytes(more[0]);
		
		else if (_constructor is LargePayloadWrapper)
		{
			var mem = new byte[more.Sum(x => x.Length)];
			int position = 0;

			foreach (var m in more)
			{
				Buffer.BlockCopy(m.Data, m.Offset, mem, position, m.Length);
				position += m.Length;
			}

			return TryDeserialize(mem);
		}

		return _constructor;
	}
}
