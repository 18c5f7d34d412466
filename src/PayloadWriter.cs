/*
 * Writes one message by splitting the payload, transforming every piece, then writing each one
 * prefixed by a header from WebUtilities.GetPartHeader; disposing the writer disposes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;

public class PayloadWriter : IDisposable
{
	private readonly FrameSplitter _codec;

	private readonly ByteArrayTransformer _frameHandler;

	private readonly Stream _stream;

	public PayloadWriter(Stream stream, FrameSplitter codec, ByteArrayTransformer frameHandler)
	{
		_stream = stream;
		_codec = codec;
		_frameHandler = frameHandler;
	}

	public void Write(object payload)
	{
		List<ReusableArray<byte>> pieces = _codec.Split(payload);
		List<ReusableArray<byte>> encodedParts = new List<ReusableArray<byte>>();
		// All pieces are transformed before any byte is written, so a throwing transform leaves
		// the stream untouched.
		for (int i = 0; i < pieces.Count; i++)
		{
			encodedParts.Add(_frameHandler.Encode(pieces[i]));
		}
		for (int j = 0; j < encodedParts.Count; j++)
		{
			byte[] header = WebUtilities.GetPartHeader(encodedParts[j]);
			// Header and body share one buffer, so each part takes one Write; a 4-byte header and
			// 10-byte part give 14 bytes.
			byte[] part = new byte[header.Length + encodedParts[j].Length];
			Buffer.BlockCopy(header, 0, part, 0, header.Length);
			Buffer.BlockCopy(encodedParts[j].Data, encodedParts[j].Offset, part, header.Length, encodedParts[j].Length);
			_stream.Write(part, 0, part.Length);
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
}
