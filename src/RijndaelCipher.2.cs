using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Every shorter overload fills in the defaults below and ends in the longest form. Data can be
/// decrypted only with the same salt, hash algorithm, iterations, IV and key size it was encrypted
/// with. Changing any default makes existing ciphertext unreadable.
/// </summary>
public static class RijndaelCipher
{
    private static string _defaultSalt = "SALT_PLACEHOLDER";
    private static string _defaultInitVector = "%1B2FdD4e5Fjh9H8";

    /// <summary>
    /// Passed by name to PasswordDeriveBytes, for example "SHA1" or "MD5".
    /// </summary>
    private static string _defaultHashAlgorithm = "SHA1";
    private static int _defaultPasswordIterations = 2;
    /// <summary>
    /// In bits. Divided by 8 for the key length, so 256 gives a 32-byte key. Rijndael accepts 128,
    /// 192 or 256.
    /// </summary>
    private static int _defaultKeySize = 256;
    /// <summary>
    /// ISO10126 fills the padding with random bytes, so encrypting the same text twice can give
    /// different final blocks. Both directions must use the same mode.
    /// </summary>
    private static PaddingMode _defaultPadding = PaddingMode.ISO10126;

    #region строковые методы

    /// <summary>
    ///     Декодирует данные используя указанный пароль.
    /// </summary>
    /// <param name="base64String">The cipher data TO decrypt (base64 encoded)</param>
    /// <param name="passPhrase">The pass phrase (agreed upon between encoder/decoder)</param>
    /// <returns>Unencrypted secret text</returns>
    public static string Decrypt(string base64String, string passPhrase)
    {
        return Decrypt(base64String, passPhrase, _defaultSalt);
    }

    /// <summary>
    ///     Декодирует данные используя указанный пароль.
    /// </summary>
    /// <param name="base64String">The encrypted data TO decrypt (base64 encoded)</param>
    /// <param name="saltValue">The salt value.</param>
    public static string Decrypt(string base64String, string passPhrase, string saltValue)
    {
        return Decrypt(base64String, passPhrase, saltValue, _defaultHashAlgorithm);
    }

    /// <summary>
    ///     Декодирует данные используя указанный пароль.
    /// </summary>
    /// <param name="base64String">The encrypted data TO decrypt (base64 encoded)</param>
    /// <param name="saltValue">The salt value.</param>
    /// <param name="hashAlgorithm">The hash algorithm.</param>
    public static string Decrypt(string base64String, string passPhrase, string saltValue, string hashAlgorithm)
    {
        return Decrypt(base64String, passPhrase, saltValue, hashAlgorithm, _defaultPasswordIterations);
    }

    /// <summary>
    ///     Декодирует данные используя указанный пароль
    /// </summary>
    /// <param name="base64String">The encrypted data TO decrypt (base64 encoded)</param>
    /// <param name="saltValue">The salt value.</param>
    /// <param name="hashAlgorithm">The hash algorithm.</param>
    /// <param name="passwordIterations">The password iterations.</param>
    public static string Decrypt(string base64String, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations)
    {
        return Decrypt(base64String, passPhrase, saltValue, hashAlgorithm, passwordIterations, _defaultInitVector);
    }

    /// <summary>
    ///     Decrypts the specified base64 encoded string and creates a string.
    /// </summary>
    /// <param name="base64String">The encrypted data TO decrypt (base64 encoded).</param>
    /// <param name="saltValue">The salt value.</param>
    /// <param name="hashAlgorithm">The hash algorithm.</param>
    /// <param name="passwordIterations">The password iterations.</param>
    /// <param name="initVector">The init vector.</param>
    public static string Decrypt(string base64String, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector)
    {
        // Rijndael's default 128-bit block needs a 16-byte IV. ASCII encodes each character as one
        // byte, so 16 characters give 16 bytes.
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }
        return Decrypt(base64String, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, _defaultKeySize);
    }

    /// <summary>
    ///     Decrypts the specified base64 encoded string.
    /// </summary>
    /// <param name="base64String">The cipher data TO decrypt (base64 encoded)</param>
    /// <param name="saltValue">The salt value.</param>
    /// <param name="hashAlgorithm">The hash algorithm.</param>
    /// <param name="passwordIterations">The password iterations.</param>
    /// <param name="initVector">The init vector.</param>
    /// <param name="keySize">Size of the key.</param>
    /// <returns>Decrypted String</returns>
    public static string Decrypt(string base64String, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        // Repeated because this overload is public and can be called directly.
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }
        try
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            // Throws FormatException for input that is not valid base64.
            var cipherTextBytes = Convert.FromBase64String(base64String);

            // Convert our password + salt into an encruption key
            var key = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged();
            symmetricKey.Padding = _defaultPadding;
            symmetricKey.Mode = CipherMode.CBC;

            int decryptedByteCount;
            byte[] plainTextBytes;

            using (var decryptor = symmetricKey.CreateDecryptor(key, initVectorBytes))
            using (var memoryStream = new MemoryStream(cipherTextBytes))
            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
            {
                // This size is always enough, because the plaintext is shorter than the ciphertext
                // and base64 text is about 4/3 of the ciphertext. For 32 cipher bytes the string
                // has 44 characters, and the plaintext is at most 31 bytes, since padding adds at
                // least one byte.
                plainTextBytes = new byte[base64String.Length];
                decryptedByteCount = 0;
                int read;
                // Read may return fewer bytes than asked for, so the loop runs until the stream
                // returns 0.
                while ((read = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                {
                    decryptedByteCount += read;
                }
                cryptoStream.Close();
            }

            // Only the first decryptedByteCount bytes hold data; the rest of the buffer is unused.
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    ///     Encrypt を使用して、String値から base64 エンコードされた string を作成します。
    /// </summary>
    /// <param name="plainText"></param>
    /// <returns>base64 エンコードされた string</returns>
    public static string Encrypt(string plainText, string passPhrase)
    {
        return Encrypt(plainText, passPhrase, _defaultSalt);
    }

    /// <summary>
    ///     Encrypt を使用して、String値から base64 エンコードされた string を作成します。
    /// </summary>
    /// <param name="saltValue">省略可能なソルト値。</param>
    /// <returns>base64 エンコードされた string</returns>
    public static string Encrypt(string plainText, string passPhrase, string saltValue)
    {
        return Encrypt(plainText, passPhrase, saltValue, _defaultHashAlgorithm);
    }

    /// <summary>
    ///     Encrypt を使用して、String値から base64 エンコードされた string を作成します。
    /// </summary>
    /// <param name="saltValue">省略可能なソルト値。</param>
    /// <param name="hashAlgorithm">操作で使用するハッシュアルゴリズムを指定します。SHA1 および MD5 がサポートされています。</param>
    /// <returns>base64 エンコードされた string</returns>
    public static string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm)
    {
        return Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, _defaultPasswordIterations);
    }

    /// <summary>
    ///     Encrypt を使用して、String値から base64 エンコードされた string を作成します。
    /// </summary>
    /// <param name="saltValue">省略可能なソルト値。</param>
    /// <param name="hashAlgorithm">操作で使用するハッシュアルゴリズムを指定します。SHA1 および MD5 がサポートされています。</param>
    /// <param name="passwordIterations">繰り返し回数</param>
    /// <returns>base64 エンコードされた string</returns>
    public static string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations)
    {
        return Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, passwordIterations, _defaultInitVector);
    }

    /// <summary>
    ///     Encrypts the specified plain text and returns a base64 encoded string.
    /// </summary>
    /// <param name="plainText">The secret text.</param>
    /// <param name="saltValue">The salt value.</param>
    /// <param name="hashAlgorithm">The hash algorithm.</param>
    /// <param name="passwordIterations">The password iterations.</param>
    /// <param name="initVector">The init vector.</param>
    /// <returns>base64エンコード後の string</returns>
    public static string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector)
    {
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }
        return Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, _defaultKeySize);
    }

    /// <summary>
    ///     Encrypts the specified plain text and base64.
    /// </summary>
    /// <param name="plainText">The secret text.</param>
    /// <param name="saltValue">省略可能なソルト値。</param>
    /// <param name="hashAlgorithm">操作で使用するハッシュアルゴリズムを指定します。SHA1 および MD5 がサポートされています。</param>
    /// <param name="passwordIterations">繰り返し回数</param>
    /// <param name="initVector">The init vector.</param>
    /// <param name="keySize">サイズ, bits of encryption key</param>
    /// <returns>base64エンコードされた string</returns>
    public static string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        // Repeated because this overload is public and can be called directly.
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }
        try
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            // UTF-8 here matches the UTF-8 decoding in Decrypt. The salt and IV use ASCII on both
            // sides.
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            var key = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations)
                .GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged();
            symmetricKey.Padding = _defaultPadding;
            symmetricKey.Mode = CipherMode.CBC;

            byte[] cipherTextBytes;

            using (var encryptor = symmetricKey.CreateEncryptor(key, initVectorBytes))
            using (var memoryStream = new MemoryStream())
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                // Writes the final padded block. Without it, ToArray would miss the last block.
                cryptoStream.FlushFinalBlock();
                cipherTextBytes = memoryStream.ToArray();
                cryptoStream.Close();
            }
            return Convert.ToBase64String(cipherTextBytes);
        }
        catch (Exception)
        {
            throw;
        }
    }

    #endregion строковые методы

    #region オブジェクト メソッド

    /// <summary>
    ///     Сериализует объект, шифрует его и записывает в поток.
    /// </summary>
    /// <param name="objectToEncrypt">シリアル化されるオブジェクト</param>
    /// <param name="output">出力ストリーム</param>
    /// <param name="passPhrase">暗号化の強度は、passphrase の強度に依存しています。</param>
    public static void EncryptToStream(object objectToEncrypt, Stream output, string passPhrase)
    {
        // Serialized data must be read back with DecryptFromStream using the same parameters.
        EncryptToStream(objectToEncrypt, output, passPhrase, _defaultSalt, _defaultHashAlgorithm, _defaultPasswordIterations, _defaultInitVector, _defaultKeySize);
    }

    /// <summary>
    ///     Сериализует объект, шифрует его и записывает в поток.
    /// </summary>
    /// <param name="objectToEncrypt">シリアル化されるオブジェクト</param>
    /// <param name="output">出力ストリーム</param>
    /// <param name="passPhrase">暗号化の強度は、passphrase の強度に依存しています。</param>
    /// <param name="saltValue">省略可能なソルト値。</param>
    /// <param name="hashAlgorithm">操作で使用するハッシュアルゴリズムを指定します。SHA1 および MD5 がサポートされています。</param>
    /// <param name="passwordIterations">繰り返し回数</param>
    /// <param name="initVector">初期化ベクトル (IV)。16 文字でない場合は例外</param>
    /// <param name="keySize">サイズ, bits of encryption key</param>
    public static void EncryptToStream(object objectToEncrypt, Stream output, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }
        try
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            var key = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations)
                .GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged();
            symmetricKey.Padding = _defaultPadding;
            symmetricKey.Mode = CipherMode.CBC;

            // Disposing the CryptoStream also closes output, so the caller cannot write to it
            // afterwards.
            using (var encryptor = symmetricKey.CreateEncryptor(key, initVectorBytes))
            using (var stream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
            {
                ObjectSerializer.Serialize(stream, objectToEncrypt);
                // Needed so that the padded final block reaches output before disposal.
                stream.FlushFinalBlock();
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    ///     Читает из потока зашифрованный объект и расшифровывает его.
    /// </summary>
    /// <param name="input">暗号化されたデータのストリーム</param>
    /// <param name="passPhrase">パスフレーズ</param>
    /// <returns>復号されたobject</returns>
    public static object DecryptFromStream(Stream input, string passPhrase)
    {
        // Only this overload is public, so stream data can be read back only if it was written
        // with the default parameters.
        return DecryptFromStream(input, passPhrase, _defaultSalt, _defaultHashAlgorithm, _defaultPasswordIterations, _defaultInitVector, _defaultKeySize);
    }

    /// <summary>
    ///     Читает из потока зашифрованный объект и расшифровывает его.
    /// </summary>
    /// <param name="input">暗号化されたデータのストリーム</param>
    /// <param name="passPhrase">パスフレーズ</param>
    /// <param name="saltValue">省略可能なソルト値</param>
    /// <returns>復号されたobject</returns>
    private static object DecryptFromStream(Stream input, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        if (initVector.Length != 16)
        {
            throw new ArgumentException("initvector must be 16 ASCII characters");
        }
        try
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            var key = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations)
                .GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged();
            symmetricKey.Padding = _defaultPadding;

            symmetricKey.Mode = CipherMode.CBC;

            using (var decryptor = symmetricKey.CreateDecryptor(key, initVectorBytes))
            using (var stream = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
            {
                // Disposing the CryptoStream closes input as well.
                return ObjectSerializer.Deserialize<object>(stream);
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    #endregion オブジェクト メソッド
}
