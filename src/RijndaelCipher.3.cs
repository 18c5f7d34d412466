/*
 * Encrypts strings and binary-serialized object graphs with Rijndael in CBC mode, returning Base64
 * text for strings and writing graphs straight to a caller's stream. Each shorter public overload
 * fills in one more default from the static fields and calls the next, ending in the full-argument
 * method. Every full method derives the key the same way, with PasswordDeriveBytes over the ASCII
 * salt bytes, and uses the ASCII bytes of the 16-character init vector. Decrypt and
 * DeserializeEncrypted succeed only with the same pass phrase, salt, hash name, iteration count,
 * init vector and key size used to encrypt.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public static class RijndaelCipher
{
    /// <summary>
    /// These defaults are the shared parameters every short overload relies on. Changing any of
    /// them makes data already encrypted through those overloads unreadable.
    /// </summary>
    static string DefaultSalt = "jkfld;(*)9";
    static string DefaultInitVector = "%1B2FdD4e5Fjh9H8";
    static string DefaultHashAlgorithm = "SHA1";
    static int DefaultPasswordIterations = 2;
    /// <summary>
    /// Key size is in bits, and GetBytes(keySize / 8) turns the default 256 into a 32-byte key. A
    /// size Rijndael does not accept as a key length (128, 192 or 256) makes CreateEncryptor throw.
    /// </summary>
    static int DefaultKeySize = 256;
    /// <summary>
    /// ISO 10126 fills the last block with random bytes and ends it with a count byte, so the same
    /// input gives different final ciphertext blocks. Output is always rounded up to a full 16-byte
    /// block, and a whole extra block is added when the input is already aligned.
    /// </summary>
    static PaddingMode DefaultPadding = PaddingMode.ISO10126;

    public static string Encrypt(string plainText, string passPhrase)
    {
        return Encrypt(plainText, passPhrase, DefaultSalt);
    }

    public static string Encrypt(string plainText, string passPhrase, string salt)
    {
        return Encrypt(plainText, passPhrase, salt, DefaultHashAlgorithm);
    }

    public static string Encrypt(string plainText, string passPhrase, string salt, string hashAlgorithm)
    {
        return Encrypt(plainText, passPhrase, salt, hashAlgorithm, DefaultPasswordIterations);
    }

    public static string Encrypt(string plainText, string passPhrase, string salt, string hashAlgorithm, int passwordIterations)
    {
        return Encrypt(plainText, passPhrase, salt, hashAlgorithm, passwordIterations, DefaultInitVector);
    }

    public static string Encrypt(string plainText, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector)
    {
        // The check is repeated in the next overload. It guards the 16-byte IV that Rijndael's
        // default 128-bit block requires, since ASCII encodes each character as one byte.
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }
        return Encrypt(plainText, passPhrase, salt, hashAlgorithm, passwordIterations, initVector, DefaultKeySize);
    }

    public static string Encrypt(string plainText, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }

        try
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltBytes = Encoding.ASCII.GetBytes(salt);
            // Plain text is encoded as UTF-8 while salt and vector are encoded as ASCII. Non-ASCII
            // text therefore round-trips, but non-ASCII salt characters all become the same
            // replacement byte.
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            var passwordBytes = new PasswordDeriveBytes(passPhrase, saltBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged();

            symmetricKey.Padding = DefaultPadding;

            symmetricKey.Mode = CipherMode.CBC;

            byte[] cipherTextBytes;

            using (var encryptor = symmetricKey.CreateEncryptor(passwordBytes, initVectorBytes))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        // FlushFinalBlock writes the padded last block into the memory stream, and
                        // reading ToArray before it would lose that block. For example, 3 UTF-8
                        // bytes become one 16-byte block and 24 Base64 characters, while 16 bytes
                        // become two blocks and 44 characters.
                        cryptoStream.FlushFinalBlock();
                        cipherTextBytes = memoryStream.ToArray();
                        cryptoStream.Close();
                    }
                }
            }
            return Convert.ToBase64String(cipherTextBytes);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static string Decrypt(string cipherText, string passPhrase)
    {
        return Decrypt(cipherText, passPhrase, DefaultSalt);
    }

    public static string Decrypt(string cipherText, string passPhrase, string salt)
    {
        return Decrypt(cipherText, passPhrase, salt, DefaultHashAlgorithm);
    }

    public static string Decrypt(string cipherText, string passPhrase, string salt, string hashAlgorithm)
    {
        return Decrypt(cipherText, passPhrase, salt, hashAlgorithm, DefaultPasswordIterations);
    }

    public static string Decrypt(string cipherText, string passPhrase, string salt, string hashAlgorithm, int passwordIterations)
    {
        return Decrypt(cipherText, passPhrase, salt, hashAlgorithm, passwordIterations, DefaultInitVector);
    }

    public static string Decrypt(string cipherText, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector)
    {
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }
        return Decrypt(cipherText, passPhrase, salt, hashAlgorithm, passwordIterations, initVector, DefaultKeySize);
    }

    public static string Decrypt(string cipherText, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }

        try
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltBytes = Encoding.ASCII.GetBytes(salt);

            // Text that is not valid Base64 throws FormatException here. A wrong key or altered
            // data may instead surface as a CryptographicException from the padding check while
            // reading.
            var cipherTextBytes = Convert.FromBase64String(cipherText);

            var passwordBytes = new PasswordDeriveBytes(passPhrase, saltBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged();

            symmetricKey.Padding = DefaultPadding;

            symmetricKey.Mode = CipherMode.CBC;

            int decryptedByteCount;

            byte[] plainTextBytes;

            using (var decryptor = symmetricKey.CreateDecryptor(passwordBytes, initVectorBytes))
            {
                using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // The Base64 text length is a safe upper bound for the buffer: 4
                        // characters encode 3 bytes, and the plaintext is always shorter than the
                        // padded ciphertext. For example, 44 characters hold 32 cipher bytes and
                        // at most 31 plain bytes.
                        plainTextBytes = new byte[cipherText.Length];

                        decryptedByteCount = 0;
                        int read;
                        // Read may return fewer bytes than asked, so the loop keeps filling from
                        // decryptedByteCount until the stream reports 0. Only that counted prefix
                        // is decoded below.
                        while ((read = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                        {
                            decryptedByteCount += read;
                        }

                        cryptoStream.Close();
                    }
                }
            }
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static void SerializeEncrypted(object graph, System.IO.Stream stream, string passPhrase)
    {
        SerializeEncrypted(graph, stream, passPhrase, DefaultSalt, DefaultHashAlgorithm, DefaultPasswordIterations, DefaultInitVector, DefaultKeySize);
    }

    public static void SerializeEncrypted(object graph, System.IO.Stream stream, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }

        try
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltBytes = Encoding.ASCII.GetBytes(salt);

            var passwordBytes = new PasswordDeriveBytes(passPhrase, saltBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged();

            symmetricKey.Padding = DefaultPadding;

            symmetricKey.Mode = CipherMode.CBC;

            using (var encryptor = symmetricKey.CreateEncryptor(passwordBytes, initVectorBytes))
            {
                var formatter = new BinaryFormatter();

                // The CryptoStream wraps the caller's stream directly, and disposing it also
                // closes that stream.
                using (var cryptoStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                {
                    formatter.Serialize(cryptoStream, graph);

                    cryptoStream.FlushFinalBlock();
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static object DeserializeEncrypted(System.IO.Stream stream, string passPhrase)
    {
        return DeserializeEncrypted(stream, passPhrase, DefaultSalt, DefaultHashAlgorithm, DefaultPasswordIterations, DefaultInitVector, DefaultKeySize);
    }

    /// <summary>
    /// This overload is reachable only through the two-argument one, so deserialization always uses
    /// the default salt, hash, iterations, vector and key size.
    /// </summary>
    static object DeserializeEncrypted(System.IO.Stream stream, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }

        try
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltBytes = Encoding.ASCII.GetBytes(salt);

            var passwordBytes = new PasswordDeriveBytes(passPhrase, saltBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged();

            symmetricKey.Padding = DefaultPadding;

            symmetricKey.Mode = CipherMode.CBC;

            using (var decryptor = symmetricKey.CreateDecryptor(passwordBytes, initVectorBytes))
            {
                // Decryption is streamed: BinaryFormatter reads from the CryptoStream, which pulls
                // ciphertext from the caller's stream at its current position. Disposing it closes
                // the caller's stream too.
                using (var cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                {
                    var formatter = new BinaryFormatter();

                    return formatter.Deserialize(cryptoStream);
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }
}
