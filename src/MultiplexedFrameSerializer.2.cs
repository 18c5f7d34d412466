/*
 * Serializes a MultiplexedFrame by having an inner FrameSerializer split its FrameWrapper into
 * parts. The first part's data is stored in the frame as MagicBuffer, then the object-serialized
 * frame is sent, followed by the remaining parts. Reading can take the whole chunk list at once,
 * or run in two steps. In the two-step form, Deserialize keeps the frame in a field, primes the
 * inner serializer and returns its count, and ComposeFrame then attaches the rebuilt wrapper.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;

public class MultiplexedFrameSerializer : FrameSerializerBase
{
	/// <summary>
	/// Holds the frame from the last header chunk until ComposeFrame runs. The same instance is
	/// returned and later replaced, so each instance must see one stream's calls in order.
	/// </summary>
	private MultiplexedFrame multiplexedFrame;


	private FrameSerializer boundariesSerializer = new FrameSerializer();

	public override List<Gardalor.ReusableArray<byte>> Serialize(object obj)
	{
		// An argument that is not a MultiplexedFrame becomes null through as, and the typed
		// overload then fails on frame.FrameWrapper.
		return this.Serialize(obj as MultiplexedFrame);
	}

	public List<Gardalor.ReusableArray<byte>> Serialize(MultiplexedFrame frame)
	{
		var output = new List<Gardalor.ReusableArray<byte>>();
		var magicSerialized = boundariesSerializer.Serialize(frame.FrameWrapper);
		frame.MagicBuffer = magicSerialized[0].Data;
		using (var memStream = new MemoryStream())
		{
			ObjectSerializer.Serialize(memStream, frame);
			output.Add(new Gardalor.ReusableArray<byte>(memStream.ToArray()));
		}
		output.AddRange(magicSerialized.Skip(1));
		return output;
	}

	public MultiplexedFrame Deserialize(List<Gardalor.ReusableArray<byte>> chunks)
	{
		MultiplexedFrame frame;
		using (var memStream = new MemoryStream(chunks[0].Data, chunks[0].Offset, chunks[0].Length))
		{
			frame = ObjectSerializer.Deserialize<MultiplexedFrame>(memStream, new PayloadTypeBinder());
		}
		// Feeding MagicBuffer back restores the inner serializer's state before the remaining
		// chunks are composed.
		boundariesSerializer.Deserialize(new Gardalor.ReusableArray<byte>(frame.MagicBuffer));
		var rawFrameWrapper = boundariesSerializer.ComposeFrame(chunks.Skip(1).ToList()) as RawFrameWrapper;
		frame.FrameWrapper = rawFrameWrapper;
		
		return frame;
	}

	public override int Deserialize(Gardalor.ReusableArray<byte> chunk)
	{
		using (var memStream = new MemoryStream(chunk.Data, chunk.Offset, chunk.Length))
		{
			multiplexedFrame = ObjectSerializer.Deserialize<MultiplexedFrame>(memStream, new PayloadTypeBinder());
		}
		return boundariesSerializer.Deserialize(new Gardalor.ReusableArray<byte>(multiplexedFrame.MagicBuffer));
	}

	public override object ComposeFrame(List<Gardalor.ReusableArray<byte>> chunks)
	{
		if (multiplexedFrame == null)
			return null;
		var rawFrameWrapper = boundariesSerializer.ComposeFrame(chunks) as RawFrameWrapper;
		multiplexedFrame.FrameWrapper = rawFrameWrapper;
		return multiplexedFrame;
	}
}
