/*
 * Reads one message per Read call: a header frame is transformed and gives a piece count, then
 * that many frames are read and transformed, and the splitter assembles them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;

public class PayloadReader : IDisposable
{
	private readonly Stream _stream;

	private readonly FrameSplitter _codec;

	private readonly ByteArrayTransformer _frameHandler;

	private readonly FrameStreamReader _pieceReader;

	private readonly List<ReusableArray<byte>> _pieces = new List<ReusableArray<byte>>();

	public PayloadReader(Stream stream, FrameSplitter codec, ByteArrayTransformer frameHandler)
	{
		_stream = stream;
		_codec = codec;
		_frameHandler = frameHandler;
		_pieceReader = new FrameStreamReader(stream);
	}

	public object Read()
	{
		ReusableArray<byte> reusableArray = _pieceReader.ReadFrame();
		if (reusableArray == null)
		{
			return null;
		}
		reusableArray = _frameHandler.Decode(reusableArray);
		int pieceCount = _codec.GetPieceCount(reusableArray);
		// The list is reused across calls, so it is cleared here and its contents are replaced by
		// the next Read.
		_pieces.Clear();
		reusableArray.DelConsumers(1);
		for (int i = 0; i < pieceCount; i++)
		{
			reusableArray = _pieceReader.ReadFrame();
			if (reusableArray == null)
			{
				// A stream that ends mid-message returns null, dropping the pieces already read.
				return null;
			}
			_pieces.Add(_frameHandler.Decode(reusableArray));
		}
		return _codec.Assemble(_pieces);
	}

	public void Close()
	{
		Dispose();
	}

	public void Dispose()
	{
		_stream.Close();
	}
}
