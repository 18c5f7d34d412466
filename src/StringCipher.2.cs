/*
 * Symmetric encryption helpers built on RijndaelManaged, with one fixed key and IV shared by every
 * call. They handle strings, as UTF-8 then Base64, and raw bytes, with or without padding. Each
 * call builds a new provider and transform, which Transform runs through a CryptoStream into
 * memory.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class StringCipher
{
	private static readonly byte[] _KEY = new byte[32];

	private static readonly byte[] _IV = new byte[16];

	private static readonly UTF8Encoding _utfEncoder = new UTF8Encoding();

	private static RijndaelManaged GetCryptoProvider(bool noPadding)
	{
		var cryptoProvider = new RijndaelManaged();
		if (noPadding)
		{
			// Without padding, input must be a whole number of 16-byte blocks; with the default
			// padding, any length works.
			cryptoProvider.Padding = PaddingMode.None;
		}
		return cryptoProvider;
	}

	private static ICryptoTransform CreateDecryptor(bool noPadding = false)
	{
		return GetCryptoProvider(noPadding).CreateDecryptor(_KEY, _IV);
	}

	private static ICryptoTransform CreateCryptor(bool noPadding = false)
	{
		return GetCryptoProvider(noPadding).CreateEncryptor(_KEY, _IV);
	}

	public static string Encrypt(string str)
	{
		return System.Convert.ToBase64String( Encrypt( _utfEncoder.GetBytes( str ) ) );
	}

	public static string Decrypt(string base64String)
	{
		var src = System.Convert.FromBase64String(base64String);
		return _utfEncoder.GetString(Decrypt(src));
	}

	public static byte[] Encrypt(byte[] data)
	{
		var transform = CreateCryptor(false);
		return Transform(data, transform);
	}

	public static byte[] Decrypt(byte[] data)
	{
		var transform = CreateDecryptor(false);
		return Transform(data, transform);
	}

	public static byte[] EncryptNoPadding(byte[] data)
	{
		var transform = CreateCryptor(true);
		return Transform(data, transform);
	}

	public static byte[] DecryptNoPadding(byte[] data)
	{
		var transform = CreateDecryptor(true);
		return Transform(data, transform);
	}

	public static byte[] Transform(byte[] data, ICryptoTransform transform)
	{
		var _MemStream = new MemoryStream();
		using (var _CryptStream = new CryptoStream(_MemStream, transform, CryptoStreamMode.Write))
		{
			_CryptStream.Write(data, 0, data.Length);
		}
		// Read after the CryptoStream is disposed, because disposing writes the final block.
		return _MemStream.ToArray();
	}
}
