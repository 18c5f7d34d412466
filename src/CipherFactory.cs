/*
 * Maps EncryptionMode to a byte transform: None gives a pass-through PlainCipher, Aes128 an
 * Aes128Cipher keyed by id and pass, and anything else throws.
 */
using System;
using Gardalor;
using Gardalor.Cryptography;

public class CipherFactory
{
	public IByteBufferOps CreateCipher(
		EncryptionMode encryptionMode, Guid id, string pass)
	{
		switch (encryptionMode)
		{
			case EncryptionMode.None:
				return new PlainCipher();
			case EncryptionMode.Aes128:
				return new Aes128Cipher(id, pass);
		}

		throw new ArgumentOutOfRangeException("encryptionMode");
	}
}
