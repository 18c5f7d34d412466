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

	public PayloadReader(Stream a, FrameSplitter b, ByteArrayTransformer c)
	{
		_stream = a;
		_codec = b;
		_frameHandler = c;
		_pieceReader = new FrameStreamReader(a);
	}

	public object Read()
	{
		ReusableArray<byte> reusableArray = _pieceReader.ReadFrame();
		if (reusableArray == null)
		{
			return null;
		}
		reusableArray = _frameHandler.Decode(reusableArray);
		int num = _codec.GetPieceCount(reusableArray);
		_pieces.Clear();
		reusableArray.DelConsumers(1);
		for (int i = 0; i < num; i++)
		{
			reusableArray = _pieceReader.ReadFrame();
			if (reusableArray == null)
			{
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
