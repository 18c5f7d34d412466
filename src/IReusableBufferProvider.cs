using Gardalor;

/// <summary>
/// Implementations hand out their latest frame as a ReusableArray.
/// </summary>
public interface IReusableBufferProvider
{
	/// <summary>
	/// Последний кадр реального времени, присланный с канала.
	/// </summary>
	ReusableArray<byte> GetReusableBuffer();
}
