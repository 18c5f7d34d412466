/*
 * Converts raw video frames and frame link records to and from a compact byte layout: a four-byte
 * marker, a two-byte type tag, then fields in a fixed order. Serialize picks a per-format writer
 * by encoding format. Deserialize checks the marker, matches the tag and reads the same fields
 * back in the same order, so every writer and its reader branch must change together. Shared
 * helpers write and read GUIDs, timestamps, length-prefixed byte blocks and a rectangle, and a
 * thread-local 16-byte buffer is reused for GUID reads. Errors are logged and turned into a null
 * result.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;

public static class RawFrameSerializer
{
    /// <summary>
    /// Marker that each serialized frame or link begins with; HasValidHeader compares the first
    /// four bytes against it.
    /// </summary>
    static readonly byte[] Id = new byte[] { 0x02, 0x02, 0x02, 0x02 };
    /// <summary>
    /// Two-byte type tags follow the marker; each Deserialize branch matches one of them and each
    /// writer emits one. Mjpeg marks a RawNMJPEGFrame and Mjpeg2 a RawMJPEGFrame, so the choice in
    /// SerializeMjpegFrame and the two read branches must agree.
    /// </summary>
    static readonly byte[] Mjpeg = new byte[] { 0xD2, 0x00 };
    static readonly byte[] Mjpeg2 = new byte[] { 0x0A, 0x00 };
    static readonly byte[] Mpeg4I = new byte[] { 0x14, 0x00 };
    static readonly byte[] Mpeg4P = new byte[] { 0x1E, 0x00 };
    static readonly byte[] H264I = new byte[] { 0x28, 0x00 };
    static readonly byte[] H264P = new byte[] { 0x32, 0x00 };
    static readonly byte[] H264B = new byte[] { 0x33, 0x00 };
    static readonly byte[] FrameLink = new byte[] { 0x65, 0x00 };
    static readonly byte[] FramePartLink = new byte[] { 0x64, 0x00 };

    /// <summary>
    /// One buffer per thread lets ReadGuid avoid allocating on each call while staying usable from
    /// several threads at once. The Guid constructor copies the bytes, so reusing the buffer does
    /// not alter GUIDs already returned.
    /// </summary>
    static readonly ThreadLocal<byte[]> _threadBuffer = new ThreadLocal<byte[]>(() => new byte[16]);

    public static bool HasValidHeader(ReusableArray<byte> data)
    {
        // Data must be longer than the marker: null is rejected, and so is an array of exactly
        // four bytes even if it matches.
        if (data == null || data.Length <= Id.Length)
            return false;

        return data[0] == Id[0]
            && data[1] == Id[1]
            && data[2] == Id[2]
            && data[3] == Id[3];

    }

    /// <summary>
    /// Returns a RawFrameWrapper for video tags, a FrameLink or FramePartLink for link tags, or
    /// null for a bad header, an unknown tag, too little data, or any failure while reading.
    /// </summary>
    public static object Deserialize(ReusableArray<byte> data)
    {
        try
        {
            if (!HasValidHeader(data))
                return null;

            var offset = Id.Length;

            // The tag occupies bytes 4 and 5, so six bytes would be enough to test it; this check
            // requires seven, and inputs of five or six bytes return null.
            if (data.Length > 6)
            {
                if (data[offset] == Mjpeg2[0] && data[offset + 1] == Mjpeg2[1])
                {
                    offset += 2;

                    // The stream wraps only the array segment, so Position 0 is the segment's
                    // first byte and setting Position to 6 skips the marker and tag.
                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var frame = RawFrameWrapper.CreateFromRawFrame(new RawMJPEGFrame());
                        stream.Position = offset;

                        using (var sreader = new BinaryReader(stream))
                            ReadFrameBinaryData(frame, sreader);

                        return frame;
                    }
                }
                if (data[offset] == Mjpeg[0] && data[offset + 1] == Mjpeg[1])
                {
                    offset += 2;

                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var frame = RawFrameWrapper.CreateFromRawFrame(new RawNMJPEGFrame());
                        stream.Position = offset;

                        using (var sreader = new BinaryReader(stream))
                            ReadFrameBinaryData(frame, sreader);

                        return frame;
                    }
                }
                if (data[offset] == H264P[0] && data[offset + 1] == H264P[1])
                {
                    offset += 2;

                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var frame = RawFrameWrapper.CreateFromRawFrame(new RawH264PFrame());
                        stream.Position = offset;

                        using (var sreader = new BinaryReader(stream))
                        {
                            ReadFrameBinaryData(frame, sreader);
                            // The B-frame flag comes last in H.264 P and B frames;
                            // ReadFrameHasBFramesFlag reads it only when bytes remain.
                            ReadFrameHasBFramesFlag(frame, sreader);
                        }

                        return frame;
                    }
                }
                if (data[offset] == H264B[0] && data[offset + 1] == H264B[1])
                {
                    offset += 2;

                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var frame = RawFrameWrapper.CreateFromRawFrame(new RawH264BFrame());
                        stream.Position = offset;

                        using (var sreader = new BinaryReader(stream))
                        {
                            ReadFrameBinaryData(frame, sreader);
                            ReadFrameHasBFramesFlag(frame, sreader);
                        }

                        return frame;
                    }
                }
                if (data[offset] == H264I[0] && data[offset + 1] == H264I[1])
                {
                    offset += 2;

                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var specFrame = new RawH264IFrame();
                        var frame = RawFrameWrapper.CreateFromRawFrame(specFrame);
                        stream.Position = offset;
                        using (var sreader = new BinaryReader(stream))
                        {
                            ReadFrameBinaryData(frame, sreader);
                            specFrame.SpecInitData = ReadLengthPrefixedBytes(sreader);
                            ReadFrameHasBFramesFlag(frame, sreader);
                        }

                        return frame;
                    }
                }
                if (data[offset] == Mpeg4P[0] && data[offset + 1] == Mpeg4P[1])
                {
                    offset += 2;

                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var frame = RawFrameWrapper.CreateFromRawFrame(new RawMPEG4PFrame());
                        stream.Position = offset;
                        using (var sreader = new BinaryReader(stream))
                            ReadFrameBinaryData(frame, sreader);

                        return frame;
                    }
                }

                if (data[offset] == Mpeg4I[0] && data[offset + 1] == Mpeg4I[1])
                {
                    offset += 2;

                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var specFrame = new RawMPEG4IFrame();
                        var frame = RawFrameWrapper.CreateFromRawFrame(specFrame);
                        stream.Position = offset;
                        using (var sreader = new BinaryReader(stream))
                        {
                            ReadFrameBinaryData(frame, sreader);
                            specFrame.SpecInitData = ReadLengthPrefixedBytes(sreader);
                        }

                        return frame;
                    }
                }

                if (data[offset] == FrameLink[0] && data[offset + 1] == FrameLink[1])
                {
                    offset += 2;

                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        stream.Position = offset;

                        using (var sreader = new BinaryReader(stream))
                        {
                            // Field order must match SerializeFrameLink: source id, timestamp,
                            // then the length-prefixed physical reference.
                            var srcid = ReadGuid(sreader);
                            var TimeStmp = ReadDateTime(sreader);
                            var PhysicalURL = ReadLengthPrefixedBytes(sreader);
                            return new FrameLink(srcid, TimeStmp, PhysicalURL);
                        }
                    }
                }

                if (data[offset] == FramePartLink[0] && data[offset + 1] == FramePartLink[1])
                {
                    offset += 2;

                    using (var stream = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        stream.Position = offset;

                        using (var sreader = new BinaryReader(stream))
                        {
                            // Reads in SerializeFramePartLink order. The link's own id comes after
                            // the physical reference in the bytes but first in the FramePartLink
                            // constructor.
                            var srcid = ReadGuid(sreader);
                            var TimeStmp = ReadDateTime(sreader);
                            var PhysicalURL = ReadLengthPrefixedBytes(sreader);
                            var guid = ReadGuid(sreader);
                            var position = ReadRectangleF(sreader);
                            var index = ReadLengthPrefixedBytes(sreader);
                            var res = new FramePartLink(guid, srcid, TimeStmp, PhysicalURL, position)
                            {
                                index = index,
                            };
                            return res;
                        }
                    }
                }
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            // Any read error, such as a truncated stream, ends here: it is logged and the method
            // falls through to return null. ThreadAbortException is caught above without logging.
            LogHost.LogException(ex, "");
        }
        return null;
    }

    private static void ReadFrameHasBFramesFlag(RawFrameWrapper rawFrame, BinaryReader br)
    {
        // PeekChar returns -1 at end of stream, so data without the trailing flag leaves
        // IsSourceStreamHasBFrames unchanged.
        if (br.PeekChar() < 0)
            return; // IsSourceStreamHasBFrames не поддерживается ранее версиями формата
        rawFrame.IsSourceStreamHasBFrames = ReadBool(br);
    }

    private static void WriteFrameHasBFramesFlag(RawFrameWrapper frame, BinaryWriter br)
    {
        if (!frame.IsSourceStreamHasBFrames)
            return; // Этот флаг не поддерживается ранее версиями формата, для совместимости мы должны его писать только если true
        WriteBool(br, frame.IsSourceStreamHasBFrames);
    }

    /// <summary>
    /// Reads the fields shared by all frame types: sequence id, number in sequence and timestamp.
    /// Then comes a dependency count and, when it is positive, entries of id and number. Two
    /// layouts share this count. In the newer one the writer always puts 2, then MarkerOfNewFormat
    /// with the real dependency count in the number slot, then the previous frame id. In the older
    /// one the count is the number of entries, and the last entry becomes PrevFrameId.
    /// </summary>
    private static void ReadFrameBinaryData(RawFrameWrapper rawFrame, BinaryReader br)
    {
        rawFrame.Id.SeqId = ReadGuid(br);
        rawFrame.Id.NumInSeq = ReadInt64(br);
        rawFrame.TimeStamp = ReadDateTime(br);
        var count = ReadInt32(br);
        // A count of zero or less reads nothing more and leaves PrevFrameId and DependenciesCount
        // as they were.
        if (count > 0)
        {
            var previd = ReadGuid(br);
            var num = ReadInt64(br);
            if (previd == RawFrameWrapper.MarkerOfNewFormat)
            {
                // Example: a frame with previous id (S, 41) and 3 dependencies is written as count
                // 2, marker, 3, S, 41. Here num is 3, so DependenciesCount becomes 3, and the next
                // guid and number, S and 41, become PrevFrameId.
                rawFrame.DependenciesCount = (int)num;
                previd = ReadGuid(br);
                num = ReadInt64(br);
            }
            else
            {
                rawFrame.DependenciesCount = count; // Взываем к стародавним временам
                // Reads the remaining entries so the stream ends up past the list. With count 3:
                // the first entry is already read, this loop reads the other two, and the stream
                // is left past the last entry.
                for (int i = 1; i < count; i++)
                {
                    previd = ReadGuid(br);
                    num = ReadInt64(br);
                }
            }

            // In both layouts PrevFrameId is the last id and number read.
            rawFrame.PrevFrameId = new FrameId
            {
                SeqId = previd,
                NumInSeq = num,
            };
        }
    }

    /// <summary>
    /// Возвращает массив байт, представляющий данный кадр и готовый для отсылки по сети
    /// </summary>
    /// <returns></returns>
    public static ReusableArray<byte> Serialize(RawFrameWrapper rawFrame)
    {
        // Only the six formats checked here get the marked layout, and MJPEG covers two frame
        // classes. Any other format falls back to BinarySerializer; Deserialize returns a value
        // for that output only if it starts with the marker and a known tag.
        if (rawFrame.EncodingFormat == FrameEncodingFormats.MJPEG)
            return SerializeMjpegFrame(rawFrame);
        if (rawFrame.EncodingFormat == FrameEncodingFormats.MPEG4_I)
            return SerializeMpeg4IFrame(rawFrame);
        if (rawFrame.EncodingFormat == FrameEncodingFormats.MPEG4_P)
            return SerializeMpeg4PFrame(rawFrame);
        if (rawFrame.EncodingFormat == FrameEncodingFormats.H264_I)
            return SerializeH264IFrame(rawFrame);
        if (rawFrame.EncodingFormat == FrameEncodingFormats.H264_P)
            return SerializeH264PFrame(rawFrame);
        if (rawFrame.EncodingFormat == FrameEncodingFormats.H264_B)
            return SerializeH264BFrame(rawFrame);
        using (var ms = new MemoryStream())
        {
            BinarySerializer.Serialize(ms, rawFrame);
            return ByteArrayExtensions.ToReusableArray(ms.ToArray());
        }
    }

    private static ReusableArray<byte> SerializeMjpegFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {

                    WriteBytesIfNotEmpty(bw, Id);

                    // One MJPEG encoding format covers two frame classes, and the concrete class
                    // picks the tag so Deserialize can rebuild the same class.
                    var framePrefix = frame.Frame is RawNMJPEGFrame ? Mjpeg : Mjpeg2;
                    WriteBytesIfNotEmpty(bw, framePrefix);
                    WriteFrameBinaryData(frame, bw);
                }
                // ToArray runs after the writer is disposed. Disposing flushes the writer, and
                // MemoryStream.ToArray still works on a closed stream.
                return new ReusableArray<byte>(stream.ToArray());
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            // Errors are logged and the caller gets null instead of an exception; every writer
            // below handles errors the same way.
            LogHost.LogException(ex, "");
        }
        return null;
    }

    private static ReusableArray<byte> SerializeMpeg4IFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {
                    WriteBytesIfNotEmpty(bw, Id);
                    WriteBytesIfNotEmpty(bw, Mpeg4I);
                    WriteFrameBinaryData(frame, bw);
                    // The cast requires frame.Frame to be a RawMPEG4IFrame; any other type throws,
                    // and the method returns null.
                    WriteLengthPrefixedBytes(bw, ((RawMPEG4IFrame)frame.Frame).SpecInitData);
                }
                return new ReusableArray<byte>(stream.ToArray());
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
        return null;
    }

    private static ReusableArray<byte> SerializeMpeg4PFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {
                    WriteBytesIfNotEmpty(bw, Id);
                    WriteBytesIfNotEmpty(bw, Mpeg4P);
                    WriteFrameBinaryData(frame, bw);
                }
                return new ReusableArray<byte>(stream.ToArray());
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
        return null;
    }

    private static ReusableArray<byte> SerializeH264IFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {
                    WriteBytesIfNotEmpty(bw, Id);
                    WriteBytesIfNotEmpty(bw, H264I);
                    WriteFrameBinaryData(frame, bw);
                    WriteLengthPrefixedBytes(bw, ((RawH264IFrame)frame.Frame).SpecInitData);
                    WriteFrameHasBFramesFlag(frame, bw);
                }
                return new ReusableArray<byte>(stream.ToArray());
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
        return null;
    }

    private static ReusableArray<byte> SerializeH264PFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {
                    WriteBytesIfNotEmpty(bw, Id);
                    WriteBytesIfNotEmpty(bw, H264P);
                    WriteFrameBinaryData(frame, bw);
                    // The flag byte is added only when true, so when it is false the data ends
                    // right after the common fields.
                    WriteFrameHasBFramesFlag(frame, bw);
                }
                return new ReusableArray<byte>(stream.ToArray());
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
        return null;
    }

    private static ReusableArray<byte> SerializeH264BFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {
                    WriteBytesIfNotEmpty(bw, Id);
                    WriteBytesIfNotEmpty(bw, H264B);
                    WriteFrameBinaryData(frame, bw);
                    WriteFrameHasBFramesFlag(frame, bw);
                }
                return new ReusableArray<byte>(stream.ToArray());
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
        return null;
    }

    /// <summary>
    /// Writes the common fields that ReadFrameBinaryData reads. Without a previous frame it writes
    /// 36 bytes: 16 for the sequence id, 8 for the number, 8 for the timestamp and 4 for a zero
    /// count. With one it writes 84: those 36, plus a 16-byte marker, an 8-byte dependency count
    /// and 24 bytes for the previous id.
    /// </summary>
    private static void WriteFrameBinaryData(RawFrameWrapper rawFrame, BinaryWriter br)
    {
        WriteGuid(br, rawFrame.Id.SeqId);
        WriteInt64(br, rawFrame.Id.NumInSeq);  // Передали идентификатор frame
        WriteDateTime(br, rawFrame.TimeStamp);    // Написали время кадра
        if (rawFrame.PrevFrameId.HasValue)
        {
            // Writing 2 keeps the legacy branch of ReadFrameBinaryData consistent: it would read
            // two entries, the marker pair and the previous frame, and take the last as
            // PrevFrameId.
            WriteInt32(br, 2);
            WriteGuid(br, RawFrameWrapper.MarkerOfNewFormat); // Маркер нового формата
            WriteInt64(br, rawFrame.DependenciesCount); // Количество всех зависимостей                
            WriteGuid(br, rawFrame.PrevFrameId.Value.SeqId);    //Передали предыдущий кадр от которого зависит данный
            WriteInt64(br, rawFrame.PrevFrameId.Value.NumInSeq); //Передали предыдущий кадр от которого зависит данный
            return;
        }
        // Write(0) writes a four-byte int, the size ReadInt32 expects for the count.
        br.Write(0);
        return;
    }


    /// <summary>
    /// Writes a frame part link in the order the FramePartLink branch of Deserialize reads: source
    /// id, timestamp, physical reference, link id, rectangle and index.
    /// </summary>
    public static ReusableArray<byte> SerializeFramePartLink(FramePartLink link)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {

                    WriteBytesIfNotEmpty(bw, Id);
                    WriteBytesIfNotEmpty(bw, FramePartLink);
                    WriteGuid(bw, link.srcid);
                    WriteDateTime(bw, link.timestmp);
                    WriteLengthPrefixedBytes(bw, link.physicLink);
                    WriteGuid(bw, link.id);
                    WriteRectangleF(bw, link.PositionF);
                    WriteLengthPrefixedBytes(bw, link.index);
                }
                return new ReusableArray<byte>(stream.ToArray());
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
        return null;

    }

    /// <summary>
    /// Writes the FrameLink layout: marker, tag, source id, timestamp and the length-prefixed
    /// physical reference.
    /// </summary>
    public static ReusableArray<byte> SerializeFrameLink(FrameLink link)
    {
        try
        {

            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {

                    WriteBytesIfNotEmpty(bw, Id);
                    WriteBytesIfNotEmpty(bw, FrameLink);
                    WriteGuid(bw, link.srcid);
                    WriteDateTime(bw, link.timestmp);
                    WriteLengthPrefixedBytes(bw, link.physicLink);
                }
                return new ReusableArray<byte>(stream.ToArray());
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
        return null;
    }

    /// <summary>
    /// Writes the bytes raw with no length, so the reader must know the size; it is used for the
    /// fixed marker and tags.
    /// </summary>
    public static void WriteBytesIfNotEmpty(BinaryWriter writer, byte[] data)
    {
        if (data != null && data.Length > 0)
        {
            writer.Write(data);
        }
    }

    public static void WriteLengthPrefixedBytes(BinaryWriter writer, byte[] data)
    {
        // Null and empty arrays both become a zero length, so ReadLengthPrefixedBytes returns null
        // for either. Example: {7, 8, 9} is written as the int 3 and then three bytes, seven bytes
        // in all.
        if (data != null && data.Length > 0)
        {
            writer.Write(data.Length);
            writer.Write(data);
            return;
        }
        writer.Write(0);
    }

    public static byte[] ReadLengthPrefixedBytes(BinaryReader br)
    {
        var count = br.ReadInt32();
        // A zero or negative length reads nothing more.
        if (count > 0)
        {
            // ReadBytes may return fewer bytes than count if the stream ends early.
            return br.ReadBytes(count);
        }

        return null;
    }

    public static void WriteDateTime(BinaryWriter writer, DateTime data)
    {
        // ToBinary packs ticks and Kind into one Int64, so FromBinary in ReadDateTime restores
        // both.
        writer.Write(data.ToBinary());
    }

    public static DateTime ReadDateTime(BinaryReader reader)
    {
        var data = reader.ReadInt64();
        return DateTime.FromBinary(data);
    }

    public static void WriteGuid(BinaryWriter writer, Guid guid)
    {
        // ToByteArray gives 16 bytes, the size ReadGuid reads.
        writer.Write(guid.ToByteArray());
    }

    public static Guid ReadGuid(BinaryReader reader)
    {
        // Reads the 16 bytes straight from the base stream into this thread's buffer.
        var data = _threadBuffer.Value;
        reader.BaseStream.Read(data, 0, 16);
        return new Guid(data);
    }

    /// 
    /// Записывает прямоугольник
    /// 
    public static void WriteRectangleF(BinaryWriter writer, System.Drawing.RectangleF data)
    {
        // Left and Top equal X and Y, matching the argument order of the RectangleF constructor in
        // ReadRectangleF; the four floats take 16 bytes.
        writer.Write(data.Left);
        writer.Write(data.Top);
        writer.Write(data.Width);
        writer.Write(data.Height);
    }

    /// 
    /// Считывает прямоугольник
    /// 
    public static System.Drawing.RectangleF ReadRectangleF(BinaryReader reader)
    {
        return new System.Drawing.RectangleF(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(),
                                             reader.ReadSingle());
    }

    /// 
    /// Записывает bool
    /// 
    public static void WriteBool(BinaryWriter writer, bool data)
    {
        // BinaryWriter writes a bool as one byte.
        writer.Write(data);
    }

    /// 
    /// Считывает bool
    /// 
    public static bool ReadBool(BinaryReader reader)
    {
        return reader.ReadBoolean();
    }

    /// 
    /// Записывает int8
    /// 
    public static void WriteByte(BinaryWriter writer, byte data)
    {
        writer.Write(data);
    }

    /// 
    /// Считывает int8
    /// 
    public static byte ReadByte(BinaryReader reader)
    {
        return reader.ReadByte();
    }

    /// 
    /// Записывает int16
    /// 
    public static void WriteInt16(BinaryWriter writer, short data)
    {
        writer.Write(data);
    }

    /// 
    /// Считывает int16
    /// 
    public static short ReadInt16(BinaryReader reader)
    {
        return reader.ReadInt16();
    }

    /// 
    /// Записывает int32
    /// 
    public static void WriteInt32(BinaryWriter writer, int data)
    {
        writer.Write(data);
    }

    /// 
    /// Считывает int32
    /// 
    public static int ReadInt32(BinaryReader reader)
    {
        return reader.ReadInt32();
    }

    /// 
    /// Записывает long
    /// 
    public static void WriteInt64(BinaryWriter writer, long data)
    {
        writer.Write(data);
    }

    /// 
    /// Считывает long
    /// 
    public static long ReadInt64(BinaryReader reader)
    {
        return reader.ReadInt64();
    }
}
