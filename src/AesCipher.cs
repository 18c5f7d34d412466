/*
 * Encrypts and decrypts strings and byte arrays with Rijndael, using one key and initialization
 * vector held in static fields. Each public method builds a fresh transform through
 * CreateEncryptor or CreateDecryptor and passes the data to TransformBytes. TransformBytes writes
 * the data into a CryptoStream over a MemoryStream. The string methods add UTF-8 encoding and
 * Base64 on top, so DecryptString accepts only Base64 text whose bytes were encrypted with the
 * same key. The NoPadding variants turn padding off, so their input must be a whole number of
 * 16-byte blocks.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class AesCipher
{
    /// <summary>
    /// 32 bytes, so the algorithm runs with a 256-bit key.
    /// </summary>
    private static readonly byte[] Key = new byte[]
                                               {
                                                   0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                   0x00,
                                                   0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                   0x00,
                                                   0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                                               };
    /// <summary>
    /// 16 bytes, which matches Rijndael's default 128-bit block size.
    /// </summary>
    private static readonly byte[] InitializationVector = new byte[]
                                               {
                                                   0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                   0x00,
                                                   0x00, 0x00, 0x00, 0x00, 0x00
                                               };
    private static readonly UTF8Encoding Utf8 = new UTF8Encoding();

    private static RijndaelManaged CreateAlgorithm(bool noPadding)
    {
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        // Without this, the default PKCS7 padding stays and always adds at least one byte. For
        // example, 20 bytes in gives 32 out, and exactly 16 bytes in also gives 32 out.
        if (noPadding)
        {
            rijndaelManaged.Padding = PaddingMode.None;
        }

        return rijndaelManaged;
    }

    /// <summary>
    /// The flag is passed straight through as noPadding, so true means no padding.
    /// </summary>
    private static ICryptoTransform CreateDecryptor(bool useRealBytes = false)
    {
        RijndaelManaged rijndaelManaged = CreateAlgorithm(useRealBytes);
        return rijndaelManaged.CreateDecryptor(Key, InitializationVector);
    }

    private static ICryptoTransform CreateEncryptor(bool useRealBytes = false)
    {
        RijndaelManaged rijndaelManaged = CreateAlgorithm(useRealBytes);
        return rijndaelManaged.CreateEncryptor(Key, InitializationVector);
    }

    /// <summary>Зашифровывает строку</summary>
    public static string EncryptString(string text)
    {
        // Empty text encrypts to one padded 16-byte block, which is a 24-character Base64 string.
        return Convert.ToBase64String(EncryptBytes(Utf8.GetBytes(text)));
    }

    /// <summary>Расшифровывает строку</summary>
    public static string DecryptString(string text)
    {
        // FromBase64String throws FormatException on text that is not Base64. A wrong key or
        // damaged data fails the padding check while decrypting.
        byte[] bytes = Convert.FromBase64String(text);
        return Utf8.GetString(DecryptBytes(bytes));
    }

    /// <summary>Зашифровывает массив байт</summary>
    public static byte[] EncryptBytes(byte[] data)
    {
        ICryptoTransform transform = CreateEncryptor();
        return TransformBytes(data, transform);
    }

    /// <summary>Расшифровывает массив байт</summary>
    public static byte[] DecryptBytes(byte[] data)
    {
        ICryptoTransform transform = CreateDecryptor();
        return TransformBytes(data, transform);
    }

    /// <summary>Зашифровывает массив байт без дополнения (PaddingMode.None)</summary>
    public static byte[] EncryptBytesNoPadding(byte[] data)
    {
        // Output length equals input length, and the input length must be a multiple of 16.
        ICryptoTransform transform = CreateEncryptor(true);
        return TransformBytes(data, transform);
    }

    /// <summary>Расшифровывает массив байт без дополнения (PaddingMode.None)</summary>
    public static byte[] DecryptBytesNoPadding(byte[] data)
    {
        ICryptoTransform transform = CreateDecryptor(true);
        return TransformBytes(data, transform);
    }

    public static byte[] TransformBytes(byte[] data, ICryptoTransform transform)
    {
        MemoryStream memoryStream = new MemoryStream();
        // Disposing the CryptoStream at the end of this block flushes the final block, including
        // padding, into memoryStream. ToArray still works after that disposal has closed the
        // MemoryStream.
        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
        {
            cryptoStream.Write(data, 0, data.Length);
        }

        return memoryStream.ToArray();
    }
}
