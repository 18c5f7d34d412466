/*
 * Turns a CommonConfig into a GZip-compressed byte array and back. Each direction wraps a
 * MemoryStream in a GZipStream and hands that stream to BinarySerializer.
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
                BinarySerializer.SerializeWithGZip(gzipStream, config);
            }

            // ToArray runs only after the GZipStream's using block ends, because disposing it
            // flushes the last compressed data into memoryStream. MemoryStream.ToArray still works
            // once that stream is closed.
            return memoryStream.ToArray();
        }
    }


    public static CommonConfig GetUnzippedConfig(byte[] zipBytes)
    {
        CommonConfig result;
        using (MemoryStream memoryStream = new MemoryStream(zipBytes))
        {
            using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                result = BinarySerializer.DeserializeWithGZip<CommonConfig>(gzipStream);
            }
        }
        return result;
    }
}
