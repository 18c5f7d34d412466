/*
 * Wraps a raw frame's serialization in a multiplexed header. The inner serializer's first chunk is
 * embedded in the header as MagicBuffer, and its other chunks follow the header in the same list.
 * Deserialize(List) reverses this in one call, while the overrides split it into Deserialize on
 * the header and then AttachFrameWrapper on the rest, sharing one prototype frame.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;

public class MultiplexedFrameSerializer : FrameSerializerBase
{
	private MultiplexedFrame _framePrototype;
	private readonly RealTimeFrameSerializer _frameSerializer = new RealTimeFrameSerializer();

	public override List<ReusableArray<byte>> Serialize(object serializedObject)
	{
		// An argument that is not a MultiplexedFrame becomes null here and fails at the first
		// member access in the typed overload.
		return this.Serialize(serializedObject as MultiplexedFrame);
	}

	public List<ReusableArray<byte>> Serialize(MultiplexedFrame serializedObject)
	{
		var result = new List<ReusableArray<byte>>();
		var frameWrapper = serializedObject.FrameWrapper;

		var storageArrayList = this._frameSerializer.Serialize(frameWrapper);
		// MagicBuffer is set before the header is written, so the first chunk travels inside it.
		// Example: inner chunks [a, b, c] become [header(a), b, c].
		serializedObject.MagicBuffer = storageArrayList[0].Data;
		using (var multiplexMs = new MemoryStream())
		{
			BinarySerializer.Serialize(multiplexMs, serializedObject);
			result.Add(new ReusableArray<byte>(multiplexMs.ToArray()));
		}

		result.AddRange(storageArrayList.Skip(1));

		return result;
	}

	public MultiplexedFrame Deserialize(List<ReusableArray<byte>> reusableByteArrays)
	{
		MultiplexedFrame frame;
		var header = reusableByteArrays[0];
		using (var ms = new MemoryStream(header.Data, header.Offset, header.Length))
		{
			frame = BinarySerializer.Deserialize<MultiplexedFrame>(ms, new PayloadTypeBinder());
		}
		// The returned value is discarded, because this call only primes the inner serializer
		// before its AttachFrameWrapper.
		this._frameSerializer.Deserialize(new ReusableArray<byte>(frame.MagicBuffer));
		frame.FrameWrapper = this._frameSerializer.AttachFrameWrapper(reusableByteArrays.Skip(1).ToList()) as RawFrameWrapper;
		return frame;
	}

	public override int Deserialize(ReusableArray<byte> reusableByteArray)
	{
		using (var ms = new MemoryStream(reusableByteArray.Data, reusableByteArray.Offset, reusableByteArray.Length))
		{
			this._framePrototype = BinarySerializer.Deserialize<MultiplexedFrame>(ms, new PayloadTypeBinder());
		}
		return this._frameSerializer.Deserialize(new ReusableArray<byte>(this._framePrototype.MagicBuffer));
	}

	public override object AttachFrameWrapper(List<ReusableArray<byte>> reusableByteArrays)
	{
		if (this._framePrototype == null) return null;
		var frameWrapper = this._frameSerializer.AttachFrameWrapper(reusableByteArrays);
		// The same prototype object is overwritten and returned for each header.
		this._framePrototype.FrameWrapper = frameWrapper as RawFrameWrapper;
		return this._framePrototype;
	}
}
