using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;

public class PayloadWriter : IDisposable
{
	private readonly FrameSplitter _codec;

	private readonly ByteArrayTransformer _frameHandler;

	private readonly Stream _stream;

	public PayloadWriter(Stream a, FrameSplitter b, ByteArrayTransformer c)
	{
		_stream = a;
		_codec = b;
		_frameHandler = c;
	}

	public void Write(object a)
	{
		List<ReusableArray<byte>> list = _codec.Split(a);
		List<ReusableArray<byte>> list2 = new List<ReusableArray<byte>>();
		for (int i = 0; i < list.Count; i++)
		{
			list2.Add(_frameHandler.Encode(list[i]));
		}
		for (int j = 0; j < list2.Count; j++)
		{
			byte[] array = WebUtilities.GetPartHeader(list2[j]);
			byte[] array2 = new byte[array.Length + list2[j].Length];
			Buffer.BlockCopy(array, 0, array2, 0, array.Length);
			Buffer.BlockCopy(list2[j].Data, list2[j].Offset, array2, array.Length, list2[j].Length);
			_stream.Write(array2, 0, array2.Length);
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
