/*
 * Converts between plain byte arrays and ReusableArray segments, copying the segment's Length
 * bytes starting at its Offset.
 */
using System;
using Gardalor;

public static class ByteArrayExtensions
{
	public static ReusableArray<byte> ToReusableArray(this byte[] bytes)
	{
		return new ReusableArray<byte>(bytes);
	}

	public static byte[] ToByteArray(this ReusableArray<byte> segment)
	{
		byte[] bytes = new byte[segment.Length];
		Buffer.BlockCopy(segment.Data, segment.Offset, bytes, 0, bytes.Length);
		return bytes;
	}

	public static ReusableArray<byte> Resize(this ReusableArray<byte> segment, int size)
	{
		var newBuffer = new byte[size];
		int actualCountBytesToCopy = size;
		if (actualCountBytesToCopy > segment.Length)
		{
			actualCountBytesToCopy = segment.Length;
		}

		Buffer.BlockCopy(segment.Data, segment.Offset, newBuffer, 0, actualCountBytesToCopy);

		// The result's length is the copied count, not size: a 10-byte segment resized to 16 gives
		// a 16-byte buffer with length 10, and resized to 4 it gives length 4.
		return new ReusableArray<byte>(newBuffer, 0, actualCountBytesToCopy);
	}
}
