/*
 * Encodes bytes or UTF-8 strings to Base64 by feeding a ToBase64Transform block by block, and
 * decodes Base64 passwords back to UTF-8 text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static partial class Base64Helper
{
    /// <summary>
    /// Кодирует набор байтов в BASE64.
    /// </summary>
    /// <param name="inArray">Входной набор байтов.</param>
    /// <returns>Закодированная строка.</returns>
    public static string Base64Encode(byte[] inArray)
    {
        var transform = new ToBase64Transform();
        var outArray = new byte[transform.OutputBlockSize];
        var memoryStream = new MemoryStream();

        // ToBase64Transform maps 3-byte input blocks to 4-byte output blocks. For example, 10
        // input bytes give 3 full blocks covering 9 bytes, with 1 byte left over.
        int inBlocksCount = inArray.Length / transform.InputBlockSize;
        int lengthWithoutLastBlock = 0;

        for (var i = 0; i < inBlocksCount; i++)
        {
            lengthWithoutLastBlock += transform.InputBlockSize;

            transform.TransformBlock(inArray, i * transform.InputBlockSize, transform.InputBlockSize, outArray, 0);
            memoryStream.Write(outArray, 0, transform.OutputBlockSize);
        }
        // The final block encodes the 0 to 2 leftover bytes with '=' padding. In the 10-byte
        // example it gets offset 9 and length 1 and yields four characters ending in two '=', for
        // 16 in all.
        outArray = transform.TransformFinalBlock(inArray, lengthWithoutLastBlock, inArray.Length - lengthWithoutLastBlock);
        memoryStream.Write(outArray, 0, outArray.Length);

        // Base64 output contains only ASCII characters, so ASCII decoding loses nothing.
        var encodedString = Encoding.ASCII.GetString(memoryStream.ToArray());
        memoryStream.Close();

        return encodedString;
    }

    /// <summary>
    /// Кодирует данную строку в BASE64.
    /// </summary>
    /// <param name="s">Исходная строка.</param>
    /// <returns>Закодированная строка.</returns>
    public static string Base64Encode(string s)
    {
        return Base64Encode(Encoding.UTF8.GetBytes(s));
    }

    /// <summary>
    /// Декодирует пароль
    /// </summary>
    /// <returns>Раскодированный пароль</returns>
    public static string DecodePassword(string encodedPassword)
    {
        // Convert.FromBase64String throws FormatException on malformed input, and nothing here
        // catches it, so it reaches callers such as GetActualPassword.
        var bytes = Convert.FromBase64String(encodedPassword);
        return Encoding.UTF8.GetString(bytes);
    }
}
