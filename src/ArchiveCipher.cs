/*
 * Declares encrypting compressed archive bytes, as arrays or referenced buffers, and decrypting
 * arrays.
 */
using Gardalor;

public interface ArchiveCipher
{
	IReferencedBytes Encrypt( IReferencedBytes compressedBytes );
	byte[] Encrypt( byte[] compressedBytes );
	byte[] Decrypt( byte[] source );
}
