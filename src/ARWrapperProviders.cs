/*
 * Reads and writes payloads that travel as several frames on one stream. The reader takes a header
 * frame, decodes it and asks the splitter how many piece frames follow. It then reads and decodes
 * that many frames and has the splitter assemble them back into one object. The writer goes the
 * other way: it splits the object, encodes every piece, and writes each one with its own part
 * header. Both classes close their stream when disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

#region Входящие запросы
public class FramePayloadReader : IDisposable
{
	private readonly Stream localStream;
	private readonly FrameSplitter serializator;
	private readonly PayloadCodec initializator;
	/// <summary>
	/// The list is reused by every call and cleared at the start of ReadPayload, so it only ever
	/// holds the pieces of the current payload.
	/// </summary>
	private readonly List<ReusableArray<byte>> builder = new List<ReusableArray<byte>>(); //Менеджер массивов байт, первый пакет содержит набор данные конструирует остальные массивы
	private readonly FrameStreamReader receiver;

	public FramePayloadReader(Stream stream, FrameSplitter serializator, PayloadCodec initializator)
	{
		this.localStream = stream;
		this.serializator = serializator;
		this.initializator = initializator;
		// The frame reader wraps the same stream, so ReadPayload and ReadBytes continue from the
		// same stream position.
		this.receiver = new FrameStreamReader(stream);
	}

	public object ReadPayload()
	{
		var data = receiver.ReadFrame();
		if (data == null) return null; //Невалидный пакет

		data = initializator.Decode(data);

		
		// The count comes from the decoded header frame; for example, a count of 3 means exactly
		// three more frames are read.
		var count = serializator.GetPieceCount(data);
		builder.Clear();

		data.DelConsumers(1);
		for (int i = 0; i < count; ++i)
		{
			data = receiver.ReadFrame();
			if (data == null)//Невалидный пакет
			{
				// One missing piece abandons the whole payload, and the pieces already read stay
				// in the list until the next call clears it.
				return null;
			}

			builder.Add(initializator.Decode(data));
		}
		return serializator.Assemble(builder);
	}

	/// <summary>
	/// Reads a single frame as raw bytes, without decoding it or treating it as a header.
	/// </summary>
	public byte[] ReadBytes()
	{
		var data = receiver.ReadFrame();
		if (data == null) return null;

		// Copies only the frame's Offset..Offset+Length window into a new array, not the whole
		// backing buffer.
		using (MemoryStream mem = new MemoryStream(data.Data, data.Offset, data.Length))
			return mem.ToArray();
	}

	public void Close()
	{
		Dispose();
	}

	#region IDisposable Members

	public void Dispose()
	{
		localStream.Close();
	}

	#endregion
}
#endregion
#region Исходящие ответы
public class FramePayloadWriter : IDisposable
{
	private readonly FrameSplitter serializator;
	private readonly Stream localStream;
	private readonly PayloadCodec initializator;
	public FramePayloadWriter(Stream stream, FrameSplitter splitter, PayloadCodec codec)
	{
		localStream = stream;
		serializator = splitter;
		initializator = codec;
	}
	public void WritePayload(object payload)
	{
		var response = serializator.Split(payload);

		var containers = new List<ReusableArray<byte>>();
		for (int i = 0; i < response.Count; ++i)
		{
			// Every piece is encoded before any bytes are written.
			containers.Add(initializator.Encode(response[i]));
		}

		for (int i = 0; i < containers.Count; ++i)
		{
			byte[] header = HttpHelper.GetPartHeader(containers[i]);
			// The header and body are joined so that each part goes out in a single Write call.
			byte[] lump = new byte[header.Length + containers[i].Length];

			Buffer.BlockCopy(header, 0, lump, 0, header.Length);
			Buffer.BlockCopy(containers[i].Data, containers[i].Offset, lump, header.Length, containers[i].Length);

			localStream.Write(lump, 0, lump.Length);
		}
	}
	#region IDisposable Members

	public void Close()
	{
		Dispose();
	}

	public void Dispose()
	{
		localStream.Dispose();
	}

	#endregion
}
#endregion
