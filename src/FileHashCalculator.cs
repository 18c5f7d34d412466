/*
 * Computes SHA-1 digests through Sha1Digest, with a new digest for each call. CalculateFileHash
 * reads the whole file through the stream overload and returns unpadded Base64.
 */
using System;
using System.IO;
using System.Linq;

public class FileHashCalculator
{
    public String CalculateFileHash(string filePath)
    {
        using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            // A 20-byte digest encodes to 28 Base64 characters ending in one '=', so 27 characters
            // remain after trimming.
            return Convert
                .ToBase64String(CalculateHash(fileStream))
                .TrimEnd('=');
        }
    }

    public byte[] CalculateHash(int value)
    {
        var sha1 = new Sha1Digest();
        var bytes = BitConverter.GetBytes(value);
        // The bytes end up big-endian on every host, so 1 hashes as 00 00 00 01.
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes);
        }            
        return sha1.ComputeHash(bytes);
    }

    public byte[] CalculateHash(byte[] data)
    {
        var sha1 = new Sha1Digest();
        return sha1.ComputeHash(data);
    }

    public byte[] CalculateHash(Stream stream)
    {
        var sha1 = new Sha1Digest();
        var data = new byte[stream.Length];
        stream.Read(data, 0, (int)stream.Length);

        return sha1.ComputeHash(data);
    }
}
