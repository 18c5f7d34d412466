using Gardalor;

public interface ArchiveCipher
{
	/// <summary>
	/// Each overload returns its output and does not fill the argument in place.
	/// </summary>
	IReferencedBytes ConvertReferencedBytes( IReferencedBytes compressedBytes );
	byte[] ConvertBytes( byte[] compressedBytes );
	byte[] DecodeBytes( byte[] source );
}
