/*
 * Converts bytes and UTF-8 text to Base64 and back. EncodeBytes feeds ToBase64Transform block by
 * block into a memory stream and reads the result as ASCII. DecodeText relies on
 * Convert.FromBase64String.
 */
using System.Security.Cryptography;

public static partial class Base64Helper
{
    public static string EncodeBytes(byte[] binaryData)
    {
        var transform = new ToBase64Transform();
        var outputBytes = new byte[transform.OutputBlockSize];
        var outputStream = new System.IO.MemoryStream();
        var convertedLength = 0;
        // Each full block turns 3 input bytes into 4 output characters. For 7 bytes, two full
        // blocks cover 6 bytes, and the final 1 byte is padded to 4 characters in
        // TransformFinalBlock, giving 12 characters.
        for (var i = 0; i < binaryData.Length/transform.InputBlockSize; i++)
        {
            convertedLength += transform.InputBlockSize;
            transform.TransformBlock(binaryData, i*transform.InputBlockSize, transform.InputBlockSize, outputBytes, 0);
            outputStream.Write(outputBytes, 0, transform.OutputBlockSize);
        }
        outputBytes = transform.TransformFinalBlock(binaryData, convertedLength, binaryData.Length - convertedLength);
        outputStream.Write(outputBytes, 0, outputBytes.Length);

        var result = System.Text.Encoding.ASCII.GetString(outputStream.ToArray());
        outputStream.Close();

        return result;
    }

    public static string EncodeText(string plainText)
    {
        return EncodeBytes(System.Text.Encoding.UTF8.GetBytes(plainText));
    }

    public static string DecodeText(string base64EncodedData)
    {
        return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(base64EncodedData));
    }
}
