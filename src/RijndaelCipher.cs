/*
 * Encrypts and decrypts strings and byte arrays with RijndaelManaged, using one static 32-byte key
 * and 16-byte IV. The string forms go from UTF-8 through the cipher to Base64 and back. Every call
 * builds a fresh transform and runs the data through Transform in one pass.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class RijndaelCipher
{
    /// <summary>
    /// 32 bytes gives a 256-bit key.
    /// </summary>
    private static readonly byte[] Key = new byte[32];

    private static readonly byte[] IV = new byte[16];

    private static readonly UTF8Encoding Utf8 = new UTF8Encoding();

    private static RijndaelManaged CreateAlgorithm(bool noPadding)
    {
        var algorithm = new RijndaelManaged();

        // Without this the default PKCS7 padding applies; with None, the input length must be a
        // multiple of the 16-byte block.
        if (noPadding)
        {
            algorithm.Padding = PaddingMode.None;
        }

        return algorithm;
    }

    private static ICryptoTransform CreateDecryptor(bool noPadding = false)
    {
        return CreateAlgorithm(noPadding).CreateDecryptor(
            Key, IV);
    }

    private static ICryptoTransform CreateEncryptor(bool noPadding = false)
    {
        return CreateAlgorithm(noPadding).CreateEncryptor(
            Key, IV);
    }

    public static string Encrypt(string text)
    {
        return Convert.ToBase64String(Encrypt(Utf8.GetBytes(text)));
    }
	
    public static string Decrypt(string text)
    {
        var bytes = Convert.FromBase64String(text);
        return Utf8.GetString(Decrypt(bytes));
    }

    public static byte[] Encrypt(byte[] data)
    {
        var encryptor = CreateEncryptor();
        return Transform(data, encryptor);
    }

    public static byte[] Decrypt(byte[] data)
    {
        var decryptor = CreateDecryptor();
        return Transform(data, decryptor);
    }

    public static byte[] EncryptNoPadding(byte[] data)
    {
        var transform = CreateEncryptor(true);
        return Transform(data, transform);
    }

    public static byte[] DecryptNoPadding(byte[] data)
    {
        var transform = CreateDecryptor(true);
        return Transform(data, transform);
    }

    /// <summary>
    /// Writes all the data through a CryptoStream into memory. Disposing the stream flushes the
    /// final block, so the array is read only after the using block. With padding, 5 bytes give 16
    /// and 16 bytes give 32.
    /// </summary>
    public static byte[] Transform(byte[] data, ICryptoTransform transform)
    {
        var memoryStream = new MemoryStream();

        using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
        {
            cryptoStream.Write(data, 0, data.Length);
        }

        return memoryStream.ToArray();
    }

}
