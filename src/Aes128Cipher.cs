/*
 * Reversible AES transform for byte buffers. The key and IV are built from a camera id and a
 * password, Clone encrypts and Compress decrypts. Key and IV depend only on those two inputs, so
 * any instance built from the same id and pass can decrypt what another one encrypted.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Gardalor;

public class Aes128Cipher : IByteBufferOps
{
	private const int KeySize = 128;
	private const int BlockSize = 16;
	private const int IvSize = 16;
	private const PaddingMode Padding = PaddingMode.PKCS7;

	public Aes128Cipher(Guid cameraId, string pass)
	{
		// Guid.ToByteArray gives 16 bytes, so the whole id becomes the IV and is also the salt for
		// Rfc2898DeriveBytes. The _iv array already exists here because its field initializer runs
		// before the constructor body.
		var bytes = cameraId.ToByteArray();	
		Array.Copy(bytes, _iv, IvSize);
		
		var derivedBytes = new Rfc2898DeriveBytes(pass, bytes);

		// Sixteen derived bytes make the 128-bit AES key.
		_key = derivedBytes.GetBytes(IvSize);
	}

	public IReferencedBytes Clone(IReferencedBytes bytes)
	{
		// Only the Length bytes starting at Offset are encrypted; the new array is wrapped
		// starting at index 0.
		var encryptedBytes 
			= Encrypt(bytes.Buffer, bytes.Offset, bytes.Length);

		return new ReusableReferencedBytes(
			new ReusableArray<byte>(encryptedBytes, 0, encryptedBytes.Length));
	}

	public byte[] Clone(byte[] bytes)
	{
		return Encrypt(bytes, 0, bytes.Length);
	}

	public byte[] Compress(byte[] bytes)
	{
		return Decrypt(bytes, 0, bytes.Length);
	}


	private byte[] Encrypt(byte[] buffer, int offset, int count)
	{
		var aes = new AesCryptoServiceProvider
		{
			Key = _key,
			IV = _iv,
			Padding = Padding,
		};

		using (aes)
		{
			var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

			using (var ms = new MemoryStream())
			using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
			{
				cs.Write(buffer, offset, count);
				// Writes the final PKCS7 block, which would otherwise be missing from ms; for
				// example 20 input bytes give 32, 16 give 32, and 0 give 16.
				cs.FlushFinalBlock();
				return ms.ToArray();
			}
		}
	}

	private byte[] Decrypt(byte[] encryptedBytes, int offset, int count)
	{
		var aes = new AesCryptoServiceProvider
		{
			Key = _key,
			IV = _iv,
			Padding = Padding
		};

		using (aes)
		{
			var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

			using (var memoryStream = new MemoryStream(encryptedBytes, offset, count))
			{
				using (var decryptedStream = new MemoryStream())
				{
					using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
					{
						cryptoStream.CopyTo(decryptedStream);
					}

					return decryptedStream.ToArray();
				}
			}
		}
	}

	private readonly byte[] _key;
	private readonly byte[] _iv = new byte[IvSize];
}
