/*
 * Writes one message as a sequence of parts. The serializer splits the object into chunks, each
 * chunk goes through the transform, and each result is written as a part header carrying its
 * length followed by its bytes. Every chunk is transformed before the first write, so a failure in
 * the transform writes nothing for that message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;

public class MessageWriter : IDisposable
{
	private readonly FrameSerializer m_serializer;
	private readonly BufferTransform m_transform;
	private readonly Stream m_stream;

	public MessageWriter(Stream stream, FrameSerializer serializer, BufferTransform transform)
	{
		m_stream = stream;
		m_serializer = serializer;
		m_transform = transform;
	}

	public void WriteMessage(object block)
	{
		List<ReusableArray<byte>> chunks = m_serializer.Serialize(block);
		List<ReusableArray<byte>> encryptedChunks = new List<ReusableArray<byte>>();

		for (int i = 0; i < chunks.Count; ++i)
		{
			encryptedChunks.Add(m_transform.DoHash(chunks[i]));
		}
		for (int i = 0; i < encryptedChunks.Count; ++i)
		{
			byte[] boundary = HttpHelper.BuildPartHeader(encryptedChunks[i]);
			// Header and payload are joined into one buffer so each part goes out in a single
			// Write call; a 1024-byte chunk becomes header bytes plus 1024.
			byte[] buf = new byte[boundary.Length + encryptedChunks[i].Length];

			Buffer.BlockCopy(boundary, 0, buf, 0, boundary.Length);
			Buffer.BlockCopy(encryptedChunks[i].Data, encryptedChunks[i].Offset, buf, boundary.Length, encryptedChunks[i].Length);
			m_stream.Write(buf, 0, buf.Length);
		}
	}

	public void Close()
	{
		Dispose();
	}

	public void Dispose()
	{
		m_stream.Dispose();
	}
}
