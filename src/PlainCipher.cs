/*
 * Pass-through IByteBufferOps: each method returns the same object it was given, and Instance
 * exposes one shared instance.
 */
using Gardalor;

public class PlainCipher : IByteBufferOps
{
	private static readonly IByteBufferOps _instance
		= new PlainCipher();

	public static IByteBufferOps Instance
	{
		get { return _instance; }
	}

	public IReferencedBytes Clone(IReferencedBytes bytes)
	{
		return bytes;
	}

	public byte[] Clone(byte[] bytes)
	{
		return bytes;
	}

	public byte[] Compress(byte[] bytes)
	{
		return bytes;
	}
}
