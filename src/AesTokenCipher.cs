/*
 * Encrypts and decrypts byte buffers with AES, using the provider's default mode and PKCS7
 * padding. The key and IV are both derived once in the constructor from a GUID and a password.
 * Every call builds a fresh provider from those stored values, so an instance carries no state
 * between calls, and a given GUID and password always give the same key and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Gardalor;

public class AesTokenCipher : ArchiveCipher
{
    private const int Keysize = 128;
    private const int DeriveBytesIterations = 16;
    private const int Ivsize = 16;
    private const PaddingMode DefPadding = PaddingMode.PKCS7;

    private readonly byte[] salt = new byte[Ivsize];
    private readonly byte[] crypto_key;

    /// <summary>
    /// The 16-byte GUID serves as both the PBKDF2 salt and the IV; GetBytes(16) yields a 128-bit
    /// key, and because no count is passed, Rfc2898DeriveBytes uses its default iteration count.
    /// </summary>
    public AesTokenCipher(Guid remote_guid, string password)
    {
        var salt_bytes = remote_guid.ToByteArray();
        Array.Copy(salt_bytes, salt, Ivsize);
        var pwd = new Rfc2898DeriveBytes(password, salt_bytes);
        crypto_key = pwd.GetBytes(Ivsize);
    }

    public IReferencedBytes Encrypt(IReferencedBytes referencedBytes)
    {
        byte[] encrypted = EncryptBytes(referencedBytes.Buffer, referencedBytes.Offset, referencedBytes.Length);
        // Wraps the whole new array from offset 0, so callers see only the ciphertext, which PKCS7
        // pads up to the next multiple of 16 bytes: for example, 20 bytes in give 32 bytes out.
        return new ReusableReferencedBytes(new ReusableArray<byte>(encrypted, 0, encrypted.Length));
    }

    public byte[] Encrypt(byte[] data)
    {
        return EncryptBytes(data, 0, data.Length);
    }

    /// <summary>
    /// Синхронная функция расшифровать буфер
    /// </summary>
    /// <param name="data"></param>
    public byte[] Decrypt(byte[] data)
    {
        return DecryptBytes(data, 0, data.Length);
    }

    private byte[] EncryptBytes(byte[] decryptedData, int offset, int dataCount)
    {
        using (var aesProvider = new AesCryptoServiceProvider())
        {
            aesProvider.Key = crypto_key;
            aesProvider.IV = salt;
            aesProvider.Padding = DefPadding;
            var transform = aesProvider.CreateEncryptor(aesProvider.Key, aesProvider.IV);

            using (var encryptedResult = new MemoryStream())
            {
                using (var encryptor = new CryptoStream(encryptedResult, transform, CryptoStreamMode.Write))
                {
                    /* Call Write() and FlushFinalBlock() to encrypt. */
                    encryptor.Write(decryptedData, offset, dataCount);
                    encryptor.FlushFinalBlock();
                }
                return encryptedResult.ToArray();
            }
        }
    }

    private byte[] DecryptBytes(byte[] data, int offset, int dataCount)
    {
        using (var aesProvider = new AesCryptoServiceProvider())
        {
            aesProvider.Key = crypto_key;
            aesProvider.IV = salt;
            aesProvider.Padding = DefPadding;
            var transform = aesProvider.CreateDecryptor(aesProvider.Key, aesProvider.IV);
            using (var encryptedStream = new MemoryStream(data, offset, dataCount))
            using (var decryptedResult = new MemoryStream())
            {
                // Reading through the CryptoStream strips the padding; a wrong key or corrupted
                // input shows up as a CryptographicException when the final block is read.
                using (var encryptor = new CryptoStream(encryptedStream, transform, CryptoStreamMode.Read))
                {
                    encryptor.CopyTo(decryptedResult);
                }
                return decryptedResult.ToArray();
            }
        }
    }
}
