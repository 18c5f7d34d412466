/*
 * Reads one logical message from a stream. The first frame is transformed and given to the
 * serializer, which returns how many payload frames follow. Those frames are read and transformed
 * in turn, and the serializer builds the result from them. A null frame at any point makes the
 * whole read return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;

public class MessageReader : IDisposable
{
	private readonly Stream m_stream;
	private readonly FrameSerializer m_serializer;
	private readonly BufferTransform m_transform;
	private readonly FrameReader m_frameReader;
	/// <summary>
	/// One list serves every call and is cleared for each message, so a reader must not be used
	/// from two threads at once.
	/// </summary>
	private readonly List<ReusableArray<byte>> m_chunks = new List<ReusableArray<byte>>();

	public MessageReader(Stream stream, FrameSerializer serializer, BufferTransform transform)
	{
		m_stream = stream;
		m_serializer = serializer;
		m_transform = transform;
		m_frameReader = new FrameReader(stream);
	}

	public object ReadMessage()
	{
		ReusableArray<byte> blob = m_frameReader.ReadFrame();

		if (blob == null)
		{
			return null;
		}

		blob = m_transform.Dehash(blob);

		int num = m_serializer.Deserialize(blob);

		m_chunks.Clear();
		blob.DelConsumers(1);

		for (int i = 0; i < num; ++i)
		{
			blob = m_frameReader.ReadFrame();

			if (blob == null)
			{
				return null;
			}

			m_chunks.Add(m_transform.Dehash(blob));
		}

		return m_serializer.AttachFrameWrapper(m_chunks);
	}

	public void Close()
	{
		Dispose();
	}

	public void Dispose()
	{
		m_stream.Close();
	}
}
