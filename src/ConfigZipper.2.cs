/*
 * Turns a CommonConfig into GZip-compressed bytes and back, with BinarySerializer writing and
 * reading the config inside the compression stream.
 */
using System.IO;
using System.IO.Compression;
using Gardalor.Config;

public static class ConfigZipper
{
    public static byte[] GetZippedConfig(CommonConfig config)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionLevel.Optimal))
            {
                // The GZip stream is disposed before ToArray so its buffered data and trailer
                // reach the memory stream; reading earlier would give incomplete output.
                BinarySerializer.Serialize(gzipStream, config);
            }

            return memoryStream.ToArray();
        }
    }

    public static CommonConfig GetUnzippedConfig(byte[] zipBytes)
    {
        using (MemoryStream memoryStream = new MemoryStream(zipBytes))
        {
            using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                return BinarySerializer.Deserialize<CommonConfig>(gzipStream);
            }
        }
    }
}
