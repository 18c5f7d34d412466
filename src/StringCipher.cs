/*
 * Encrypts and decrypts strings and serialized objects with Rijndael in CBC mode and ISO 10126
 * padding. The key is derived from a pass phrase and an ASCII salt through PasswordDeriveBytes,
 * with a chosen hash and iteration count; the IV is a 16-character ASCII string. Shorter overloads
 * fill in the class defaults one parameter at a time until the full seven-argument form does the
 * work. Encrypt and decrypt must therefore get the same salt, hash, iterations, IV and key size to
 * round-trip. String results are Base64; the stream variants write or read binary-serialized
 * objects.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
public static class StringCipher
{
    private static string DefaultSalt = "SALT_PLACEHOLDER";
    private static string DefaultInitVector = "IV_PLACEHOLDER16";
    private static string DefaultHashAlgorithm = "SHA1";
    private static int DefaultPasswordIterations = 2;
    /// <summary>
    /// Key size in bits, divided by 8 to get the number of derived key bytes, so 256 gives a
    /// 32-byte key.
    /// </summary>
    private static int DefaultKeySize = 256;
    /// <summary>
    /// ISO 10126 pads with random bytes ending in the pad length, so encrypting the same text twice
    /// can give different output even with the same key and IV.
    /// </summary>
    private static PaddingMode DefaultPadding = PaddingMode.ISO10126;
    public static string Encrypt(
      string plainText,
      string passPhrase)
    {
      // Each overload forwards with one more default filled in; the seven-argument form at the end
      // of the chain does the work.
      return StringCipher.Encrypt(plainText, passPhrase, StringCipher.DefaultSalt);
    }

    public static string Encrypt(
      string plainText,
      string passPhrase,
      string saltValue)
    {
      return StringCipher.Encrypt(plainText, passPhrase, saltValue, StringCipher.DefaultHashAlgorithm);
    }

    public static string Encrypt(
      string plainText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm)
    {
      return StringCipher.Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, StringCipher.DefaultPasswordIterations);
    }

    public static string Encrypt(
      string plainText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations)
    {
      return StringCipher.Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, passwordIterations, StringCipher.DefaultInitVector);
    }

    public static string Encrypt(
      string plainText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations,
      string initVector)
    {
      // The length counts characters, and ASCII encoding turns each into one byte. This gives the
      // 16-byte IV that Rijndael's default 128-bit block needs.
      if (initVector.Length != 16)
        throw new ArgumentException("initvector must be 16 ASCII characters");
      return StringCipher.Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, StringCipher.DefaultKeySize);
    }

    public static string Encrypt(
      string plainText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations,
      string initVector,
      int keySize)
    {
      // The full form re-checks the IV because callers can reach it directly.
      if (initVector.Length != 16)
        throw new ArgumentException("initvector must be 16 ASCII characters");
      try
      {
        var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        // Plain text is encoded as UTF-8, so any Unicode string survives. Salt and IV go through
        // ASCII, where characters outside ASCII become '?'.
        var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        // PasswordDeriveBytes hashes the pass phrase and salt the given number of times and
        // returns keySize / 8 bytes; with the defaults that is 32 bytes, a 256-bit key.
        var key = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);
        var rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Padding = StringCipher.DefaultPadding;
        rijndaelManaged.Mode = CipherMode.CBC;
        byte[] inArray;
        using (var encryptor = rijndaelManaged.CreateEncryptor(key, initVectorBytes))
        {
          using (var memoryStream = new MemoryStream())
          {
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
              cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
              // FlushFinalBlock writes the last padded block; reading the memory stream before it
              // would miss that block.
              cryptoStream.FlushFinalBlock();
              // Taken inside the using block, before the streams are disposed.
              inArray = memoryStream.ToArray();
              cryptoStream.Close();
            }
          }
        }
        // Base64 carries the arbitrary cipher bytes as plain text; Decrypt reverses it first.
        return Convert.ToBase64String(inArray);
      }
      catch (Exception)
      {
        throw;
      }
    }

    public static string Decrypt(
      string cipherText,
      string passPhrase)
    {
      // The Decrypt overloads mirror the Encrypt chain and fill in the same defaults, so calls of
      // the two with default parameters round-trip.
      return StringCipher.Decrypt(cipherText, passPhrase, StringCipher.DefaultSalt);
    }

    public static string Decrypt(
      string cipherText,
      string passPhrase,
      string saltValue)
    {
      return StringCipher.Decrypt(cipherText, passPhrase, saltValue, StringCipher.DefaultHashAlgorithm);
    }

    public static string Decrypt(
      string cipherText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm)
    {
      return StringCipher.Decrypt(cipherText, passPhrase, saltValue, hashAlgorithm, StringCipher.DefaultPasswordIterations);
    }

    public static string Decrypt(
      string cipherText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations)
    {
      return StringCipher.Decrypt(cipherText, passPhrase, saltValue, hashAlgorithm, passwordIterations, StringCipher.DefaultInitVector);
    }

    public static string Decrypt(
      string cipherText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations,
      string initVector)
    {
      if (initVector.Length != 16)
        throw new ArgumentException("initvector must be 16 ASCII characters");
      return StringCipher.Decrypt(cipherText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, StringCipher.DefaultKeySize);
    }

    public static string Decrypt(
      string cipherText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations,
      string initVector,
      int keySize)
    {
      if (initVector.Length != 16)
        throw new ArgumentException("initvector must be 16 ASCII characters");
      try
      {
        var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        // Throws FormatException if the text is not valid Base64.
        var inputBuffer = Convert.FromBase64String(cipherText);
        var key = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);
        var rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Padding = StringCipher.DefaultPadding;
        rijndaelManaged.Mode = CipherMode.CBC;
        int num;
        byte[] buffer;
        using (var decryptor = rijndaelManaged.CreateDecryptor(key, initVectorBytes))
        {
          using (var memoryStream = new MemoryStream(inputBuffer))
          {
            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
            {
              // Sized from the Base64 text, which is at least as long as the bytes it encodes,
              // while decrypted output is never longer than the ciphertext, so the plaintext fits.
              // Example: 32 cipher bytes arrive as 44 characters.
              buffer = new byte[cipherText.Length];
              num = 0;
              int read;
              // Reads until the stream reports its end, because a single Read may return fewer
              // bytes than remain.
              while ((read = cryptoStream.Read(buffer, num, buffer.Length - num)) > 0)
                num += read;
              cryptoStream.Close();
            }
          }
        }
        // Only the num bytes actually decrypted are decoded, as UTF-8 to match Encrypt.
        return Encoding.UTF8.GetString(buffer, 0, num);
      }
      catch (Exception)
      {
        throw;
      }
    }

    public static void EncryptToStream(
      object data,
      Stream stream,
      string passPhrase)
    {
      // Uses every default, so DecryptStream with the same pass phrase reads the result back.
      StringCipher.EncryptToStream(data, stream, passPhrase, StringCipher.DefaultSalt, StringCipher.DefaultHashAlgorithm, StringCipher.DefaultPasswordIterations, StringCipher.DefaultInitVector, StringCipher.DefaultKeySize);
    }

    public static void EncryptToStream(
      object data,
      Stream stream,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations,
      string initVector,
      int keySize)
    {
      if (initVector.Length != 16)
        throw new ArgumentException("initvector must be 16 ASCII characters");
      try
      {
        var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        var key = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);
        var rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Padding = StringCipher.DefaultPadding;
        rijndaelManaged.Mode = CipherMode.CBC;
        using (var encryptor = rijndaelManaged.CreateEncryptor(key, initVectorBytes))
        {
          // Disposing the crypto stream also closes the caller's stream.
          using (var cryptoStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
          {
            BinarySerializer.Serialize(cryptoStream, data);
            // Pushes the padded final block to the target stream before disposal.
            cryptoStream.FlushFinalBlock();
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public static object DecryptStream(
      Stream stream,
      string passPhrase)
    {
      return StringCipher.DecryptStream(stream, passPhrase, StringCipher.DefaultSalt, StringCipher.DefaultHashAlgorithm, StringCipher.DefaultPasswordIterations, StringCipher.DefaultInitVector, StringCipher.DefaultKeySize);
    }

    /// <summary>
    /// Private, so outside callers can decrypt only streams written with the default parameters.
    /// </summary>
    private static object DecryptStream(
      Stream stream,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations,
      string initVector,
      int keySize)
    {
      if (initVector.Length != 16)
        throw new ArgumentException("initvector must be 16 ASCII characters");
      try
      {
        var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        var key = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);
        var rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Padding = StringCipher.DefaultPadding;
        rijndaelManaged.Mode = CipherMode.CBC;
        using (var decryptor = rijndaelManaged.CreateDecryptor(key, initVectorBytes))
        {
          // Deserializes directly from the decrypting stream; the returned object has whatever
          // type was serialized.
          using (var cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
            return BinarySerializer.Deserialize<object>(cryptoStream);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }
}
