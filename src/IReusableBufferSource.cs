using Gardalor;

// ReSharper disable once CheckNamespace
public interface IReusableBufferSource
{
	/// <summary>
	/// Returns a ReusableArray of bytes rather than a plain byte array.
	/// </summary>
	ReusableArray<byte> GetReusableBytes();
}
