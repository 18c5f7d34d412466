/*
 * Turns an export file's header into bytes and reads it back. ToByteArray writes the signature,
 * then the fixed fields, the reserved block, a channel count and one slot per channel.
 * FromByteArray reads the same fields in the same order after a decoder reads the leading header.
 * Both methods log any exception; ToByteArray then returns null and FromByteArray returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class McmHeader {
    internal static byte[] ExportTag = Encoding.ASCII.GetBytes("export");
    internal static byte[] FileSignature = Encoding.ASCII.GetBytes("melnedorexport");
    protected static byte DefaultVersion = 1;
    protected static int DefaultBlockSize = 102400;

    public byte Version;
    public int BlockSize;
    public Guid ExportId;
    public TimeSpan UtcOffset;
    public long WritePosition;
    public long FragmentsPosition;
    public long LinksPosition;
    /// <summary>
    /// The reserved block is written and read unchanged, so the channel count always follows a
    /// fixed-width header.
    /// </summary>
    protected byte[] Reserved = new byte[84];
    public readonly List<ArchiveEntry> Channels = new List<ArchiveEntry>();

    public McmHeader() {
        Version = DefaultVersion;
        BlockSize = DefaultBlockSize;
        ExportId = Guid.NewGuid();
        // The offset comes from the local time zone when the header is created; FromByteArray
        // overwrites it.
        UtcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
    }
    public byte[] ToByteArray() {
        try {
            using (MemoryStream memoryStream = new MemoryStream()) {
                // The fixed part is 14 signature bytes plus 1+4+16+8+8+8+8+84+4 = 141, so 155
                // bytes come before the first channel slot.
                memoryStream.Write(FileSignature, 0, FileSignature.Length);
                memoryStream.WriteByte(Version);
                memoryStream.Write(BitConverter.GetBytes(BlockSize), 0, 4);
                memoryStream.Write(ExportId.ToByteArray(), 0, 16);
                memoryStream.Write(BitConverter.GetBytes(UtcOffset.Ticks), 0, 8);
                memoryStream.Write(BitConverter.GetBytes(WritePosition), 0, 8);
                memoryStream.Write(BitConverter.GetBytes(FragmentsPosition), 0, 8);
                memoryStream.Write(BitConverter.GetBytes(LinksPosition), 0, 8);
                memoryStream.Write(Reserved, 0, Reserved.Length);
                memoryStream.Write(BitConverter.GetBytes(Channels.Count), 0, 4);
                for (int i = 0; i < Channels.Count; i++) {
                    // Each channel fills exactly its own BlockSize bytes, with zeros after a
                    // shorter serialization. A longer one makes BlockCopy throw, so the method
                    // returns null.
                    byte[] array = new byte[Channels[i].BlockSize];
                    byte[] channelBytes = Channels[i].ToByteArray();
                    if (channelBytes != null) {
                        Buffer.BlockCopy(channelBytes, 0, array, 0, channelBytes.Length);
                    }

                    memoryStream.Write(array, 0, array.Length);
                }

                return memoryStream.ToArray();
            }
        } catch (Exception obj) {
            LogHost.LogException(obj, "MCM Header->ToByteArray");
            return null;
        }
    }
    public bool FromByteArray(byte[] x, int i) {
        try {
            int num = i;
            VarIntDecoder exportChannelHeader = new VarIntDecoder();
            // numIn is how many bytes the decoder consumed, and parsing goes on right after them.
            if (!exportChannelHeader.TryReadHeader(x, num, out var numIn)) {
                throw new Exception("Неверный заголовок ExportChannel");
            }

            num += numIn;
            Version = x[num];
            num++;
            BlockSize = BitConverter.ToInt32(x, num);
            num += 4;
            byte[] array = new byte[16];
            Buffer.BlockCopy(x, num, array, 0, 16);
            ExportId = new Guid(array);
            num += 16;
            UtcOffset = new TimeSpan(BitConverter.ToInt64(x, num));
            num += 8;
            WritePosition = BitConverter.ToInt64(x, num);
            num += 8;
            FragmentsPosition = BitConverter.ToInt64(x, num);
            num += 8;
            LinksPosition = BitConverter.ToInt64(x, num);
            num += 8;
            Buffer.BlockCopy(x, num, Reserved, 0, Reserved.Length);
            num += Reserved.Length;
            int channelCount = BitConverter.ToInt32(x, num);
            num += 4;
            // A negative count is treated as zero, so no channels are read.
            if (channelCount < 0) {
                channelCount = 0;
            }

            for (int j = 0; j < channelCount; j++) {
                ArchiveEntry sourceInfo = new ArchiveEntry();
                // Entries are appended to Channels without clearing it first, so a second call
                // adds them again.
                if (sourceInfo.FromByteArray(x, num)) {
                    Channels.Add(sourceInfo);
                } else {
                    return false;
                }

                // The offset moves by each entry's BlockSize, matching the padded slots that
                // ToByteArray writes. With two 512-byte channels, they start at offsets 155 and
                // 667.
                num += sourceInfo.BlockSize;
            }

            return true;
        } catch (Exception obj) {
            LogHost.LogException(obj, "MCM Header->FromByteArray");
            return false;
        }
    }
}
