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

/// <summary>
/// Passes data through unchanged in both directions. Encode and Decode must stay inverses, because
/// the writer encodes pieces that the reader decodes.
/// </summary>
public class IdentityPayloadCodec : PayloadCodec
{
	/// <summary>
	/// Returns the same instance, so the result shares its buffer with the source and no copy is
	/// made.
	/// </summary>
	public override ReusableArray<byte> Encode(ReusableArray<byte> source) => source;

	public override ReusableArray<byte> Decode(ReusableArray<byte> source) => source;
}

