/*
 * Converts video frames and frame link records to a tagged binary layout and back. Each record
 * written by the typed writers starts with four bytes of value 2, followed by a two-byte tag whose
 * second byte is 0. Deserialize checks that header, branches on the tag, and reads the fields in
 * the same order the matching Serialize method wrote them. The common frame fields go through
 * WriteFrameBinaryData and ReadFrameBinaryData, and I-frames append length-prefixed init data
 * after them. In Deserialize and the typed writers, exceptions other than ThreadAbortException are
 * logged and the method returns null.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;


public static class FrameSerializer
{
    /// <summary>
    /// Needs more than four bytes, so a buffer holding only the header is rejected. A null buffer
    /// also returns false rather than throwing.
    /// </summary>
    public static bool HasFrameHeader(Gardalor.ReusableArray<byte> data)
    {
        if (data != null && data.Length > 4 && data[0] == 2 && data[1] == 2 && data[2] == 2 && data[3] == 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a RawFrameWrapper for the six video tags, and a FrameLink or FramePartLink for the
    /// two link tags. It returns null for a missing header, a buffer of six bytes or fewer, an
    /// unknown tag, or any caught exception, so callers must check the result.
    /// </summary>
    public static object Deserialize(Gardalor.ReusableArray<byte> data)
    {
        try
        {
            if (!HasFrameHeader(data))
            {
                return null;
            }
            var offset = 4;
            // A 6-byte buffer holding only the header and tag fails this check and yields null, so
            // at least one payload byte must follow the tag.
            if (data.Length > 6)
            {
                if (data[offset] == 10 && data[offset + 1] == 0)// MJPEG
                {
                    offset += 2;
                    // The stream covers only the used slice of the pooled buffer. Position is
                    // relative to data.Offset, so offset 6 skips the four header bytes and the two
                    // tag bytes.
                    using (var ms = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        // The wrapper is built around an empty concrete frame, and
                        // ReadFrameBinaryData then fills in its id, timestamp and dependency
                        // fields.
                        var rawFrame = RawFrameWrapper.CreateFromRawFrame(new RawMJPEGFrame());
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            ReadFrameBinaryData(rawFrame, br);
                        }
                        return rawFrame;
                    }
                }
                else if (data[offset] == 210 && data[offset + 1] == 0)// NMJPEG
                {
                    offset += 2;
                    using (var ms = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var rawFrame = RawFrameWrapper.CreateFromRawFrame(new RawNMJPEGFrame());
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            ReadFrameBinaryData(rawFrame, br);
                        }
                        return rawFrame;
                    }
                }
                else if (data[offset] == 50 && data[offset + 1] == 0)// H264P
                {
                    offset += 2;
                    using (var ms = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var rawFrame = RawFrameWrapper.CreateFromRawFrame(new RawH264PFrame());
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            ReadFrameBinaryData(rawFrame, br);
                        }
                        return rawFrame;
                    }
                }
                else if (data[offset] == 40 && data[offset + 1] == 0)// H264I
                {
                    offset += 2;
                    using (var ms = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        // A reference to the concrete I-frame is kept so that SpecInitData can be
                        // set after the common fields. The init data sits after those fields in
                        // the stream, so the order of the two reads must not change.
                        var rawIframe = new RawH264IFrame();
                        var rawFrame = RawFrameWrapper.CreateFromRawFrame(rawIframe);
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            ReadFrameBinaryData(rawFrame, br);
                            // Becomes null when the stored length is 0, which is also how the
                            // writer encodes a null or empty array.
                            rawIframe.SpecInitData = ReadLengthPrefixedBytes(br);
                        }
                        return rawFrame;
                    }
                }
                else if (data[offset] == 30 && data[offset + 1] == 0)// MPEG4P
                {
                    offset += 2;
                    using (var ms = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var rawFrame = RawFrameWrapper.CreateFromRawFrame(new RawMPEG4PFrame());
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            ReadFrameBinaryData(rawFrame, br);
                        }
                        return rawFrame;
                    }
                }
                else if (data[offset] == 20 && data[offset + 1] == 0)// MPEG4I
                {
                    offset += 2;
                    using (var ms = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        var rawIframe = new RawMPEG4IFrame();
                        var rawFrame = RawFrameWrapper.CreateFromRawFrame(rawIframe);
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            ReadFrameBinaryData(rawFrame, br);
                            rawIframe.SpecInitData = ReadLengthPrefixedBytes(br);
                        }
                        return rawFrame;
                    }
                }
                else if (data[offset] == 101 && data[offset + 1] == 0)// LINKF
                {
                    offset += 2;
                    using (var ms = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            // Reads the layout written by SerializeFrameLink in the same order: a
                            // 16-byte Guid, a 64-bit DateTime, then length-prefixed bytes.
                            var partUid = ReadGuid(br);
                            var timestmp = ReadDateTime(br);
                            var physicLink = ReadLengthPrefixedBytes(br);
                            return new FrameLink(partUid, timestmp, physicLink);
                        }
                    }
                }
                else if (data[offset] == 100 && data[offset + 1] == 0)// LINKP
                {
                    offset += 2;
                    using (var ms = new MemoryStream(data.Data, data.Offset, data.Length))
                    {
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            // The field order must mirror SerializeFramePartLink: srcid is read
                            // before id, although the constructor takes id first.
                            var srcid = ReadGuid(br);
                            var timestmp = ReadDateTime(br);
                            var physicLink = ReadLengthPrefixedBytes(br);
                            var id = ReadGuid(br);
                            var PositionF = ReadRectangleF(br);
                            var index = ReadLengthPrefixedBytes(br);
                            return new FramePartLink(id, srcid, timestmp, physicLink, PositionF) { index = index };
                        }
                    }
                }
            }

        }
        catch (ThreadAbortException)
        { }
        catch (Exception exc)
        {
            // A payload shorter than its fields, for example a truncated length-prefixed block,
            // ends up here through a BinaryReader read failure, and the method then returns null.
            LogHost.LogException(exc, "");
        }
        return null;
    }

    /// <summary>
    /// One 16-byte array per thread lets ReadGuid avoid a new allocation on every call without
    /// sharing the array across threads. Reuse works because Guid is a value type built from a copy
    /// of the array's contents.
    /// </summary>
    static readonly ThreadLocal<byte[]> GuidBuffer = new ThreadLocal<byte[]>(() => { return new byte[16]; });

    /// <summary>
    /// Handles two layouts. In the new one, the count is followed by the marker Guid, whose paired
    /// Int64 carries the real DependenciesCount, and then the previous frame id. In the old one,
    /// the count N is followed by N id pairs and only the last pair is kept. For example, a count
    /// of 3 without the marker reads three pairs and stores the third as PrevFrameId. A count of 0
    /// or less leaves PrevFrameId and DependenciesCount untouched.
    /// </summary>
    private static void ReadFrameBinaryData(RawFrameWrapper rawFrame, BinaryReader br)
    {
        rawFrame.Id.SeqId = ReadGuid(br);
        rawFrame.Id.NumInSeq = ReadInt64(br);
        rawFrame.TimeStamp = ReadDateTime(br);
        var DependenciesCount = ReadInt32(br);
        if (DependenciesCount > 0)
        {
            Guid seqId = ReadGuid(br);
            long numInSeq = ReadInt64(br);
            if (seqId == RawFrameWrapper.MarkerOfNewFormat)
            {
                rawFrame.DependenciesCount = (int)numInSeq;
                seqId = ReadGuid(br);
                numInSeq = ReadInt64(br);
            }
            else
            {
                rawFrame.DependenciesCount = DependenciesCount;
                // Starts at 1 because the first pair was already read above. It keeps overwriting
                // seqId and numInSeq, so the last pair wins.
                for (int i = 1; i < DependenciesCount; i++)
                {
                    seqId = ReadGuid(br);
                    numInSeq = ReadInt64(br);
                }
            }
            rawFrame.PrevFrameId = new FrameId() { SeqId = seqId, NumInSeq = numInSeq };
        }
    }

    /// <summary>
    /// Dispatches on EncodingFormat to the tagged writers. The MJPEG writer also covers
    /// RawNMJPEGFrame by checking the inner frame type.
    /// </summary>
    public static Gardalor.ReusableArray<byte> Serialize(RawFrameWrapper rawFrame)
    {
        if (rawFrame.EncodingFormat == FrameEncodingFormats.MJPEG)
        {
            return SerializeMJPEGFrame(rawFrame);
        }
        else if (rawFrame.EncodingFormat == FrameEncodingFormats.MPEG4_I)
        {
            return SerializeMPEG4IFrame(rawFrame);
        }
        else if (rawFrame.EncodingFormat == FrameEncodingFormats.MPEG4_P)
        {
            return SerializeMPEG4PFrame(rawFrame);
        }
        else if (rawFrame.EncodingFormat == FrameEncodingFormats.H264_I)
        {
            return SerializeH264IFrame(rawFrame);
        }
        else if (rawFrame.EncodingFormat == FrameEncodingFormats.H264_P)
        {
            return SerializeH264PFrame(rawFrame);
        }
        else
        {
            // Any other format is written by BinarySerializer instead of the tagged layout. This
            // branch has no try/catch, so its exceptions reach the caller.
            using (var ms = new MemoryStream())
            {
                BinarySerializer.Serialize(ms, rawFrame);
                return ReusableArrayExtensions.ToReusableArray(ms.ToArray());
            }
        }
    }



    static Gardalor.ReusableArray<byte> SerializeMJPEGFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    // The inner frame type picks the tag, 210 or 10, and Deserialize uses that tag
                    // to rebuild the matching frame class.
                    WriteRawBytes(bw, frame.Frame is RawNMJPEGFrame ? new byte[] { 210, 0 } : new byte[] { 10, 0 });
                    WriteFrameBinaryData(frame, bw);
                }
                // Runs after the writer's using block has flushed and closed the stream.
                // MemoryStream.ToArray still returns the written contents after the stream is
                // closed.
                return new Gardalor.ReusableArray<byte>(ms.ToArray());
            }
        }
        catch (ThreadAbortException)
        { }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "");
        }
        return null;
    }

    static Gardalor.ReusableArray<byte> SerializeMPEG4IFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    WriteRawBytes(bw, new byte[] { 20, 0 });
                    WriteFrameBinaryData(frame, bw);
                    // The cast throws if the inner frame is not a RawMPEG4IFrame. The catch below
                    // then logs the error and the method returns null, not a partial buffer.
                    WriteLengthPrefixedBytes(bw, ((RawMPEG4IFrame)frame.Frame).SpecInitData);
                }
                return new Gardalor.ReusableArray<byte>(ms.ToArray());
            }
        }
        catch (ThreadAbortException)
        { }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "");
        }
        return null;
    }

    static Gardalor.ReusableArray<byte> SerializeMPEG4PFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    WriteRawBytes(bw, new byte[] { 30, 0 });
                    WriteFrameBinaryData(frame, bw);
                }
                return new Gardalor.ReusableArray<byte>(ms.ToArray());
            }
        }
        catch (ThreadAbortException)
        { }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "");
        }
        return null;
    }

    static Gardalor.ReusableArray<byte> SerializeH264IFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    WriteRawBytes(bw, new byte[] { 40, 0 });
                    WriteFrameBinaryData(frame, bw);
                    // The init data goes after the common fields, which matches the read order in
                    // the H264I branch of Deserialize.
                    WriteLengthPrefixedBytes(bw, ((RawH264IFrame)frame.Frame).SpecInitData);
                }
                return new Gardalor.ReusableArray<byte>(ms.ToArray());
            }
        }
        catch (ThreadAbortException)
        { }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "");
        }
        return null;
    }

    /// <summary>
    /// Always writes the new layout when a previous frame exists. That layout is the count 2, then
    /// the marker Guid with DependenciesCount in its Int64 slot, then the previous id. The reader
    /// sees a positive count, finds the marker, and restores both values. The old multi-pair layout
    /// is only read, never written.
    /// </summary>
    private static void WriteFrameBinaryData(RawFrameWrapper rawFrame, BinaryWriter br)
    {
        WriteGuid(br, rawFrame.Id.SeqId);
        WriteInt64(br, rawFrame.Id.NumInSeq);
        WriteDateTime(br, rawFrame.TimeStamp);

        if (rawFrame.PrevFrameId.HasValue)
        {
            WriteInt32(br, 2);
            WriteGuid(br, RawFrameWrapper.MarkerOfNewFormat);
            WriteInt64(br, rawFrame.DependenciesCount);
            WriteGuid(br, rawFrame.PrevFrameId.Value.SeqId);
            WriteInt64(br, rawFrame.PrevFrameId.Value.NumInSeq);
        }
        else
        {
            // The int literal selects the Int32 overload, so this writes four zero bytes. That is
            // the same width ReadInt32 expects for the count.
            br.Write(0);
        }
    }

    static Gardalor.ReusableArray<byte> SerializeH264PFrame(RawFrameWrapper frame)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    WriteRawBytes(bw, new byte[] { 50, 0 });
                    WriteFrameBinaryData(frame, bw);
                }
                return new Gardalor.ReusableArray<byte>(ms.ToArray());
            }
        }
        catch (ThreadAbortException)
        { }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "");
        }
        return null;
    }

    /// <summary>
    /// The fields are written in the order the LINKP branch reads them, and the two sides must
    /// change together.
    /// </summary>
    public static Gardalor.ReusableArray<byte> SerializeFramePartLink(FramePartLink link)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    WriteRawBytes(bw, new byte[] { 100, 0 });
                    WriteGuid(bw, link.srcid);
                    WriteDateTime(bw, link.timestmp);
                    WriteLengthPrefixedBytes(bw, link.physicLink);
                    WriteGuid(bw, link.id);
                    WriteRectangleF(bw, link.PositionF);
                    WriteLengthPrefixedBytes(bw, link.index);
                }
                return new Gardalor.ReusableArray<byte>(ms.ToArray());
            }
        }
        catch (ThreadAbortException)
        { }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "");
        }
        return null;
    }



    /// <summary>
    /// Writes the subset of fields that the LINKF branch reads: source Guid, timestamp and link
    /// bytes.
    /// </summary>
    public static Gardalor.ReusableArray<byte> SerializeFrameLink(FrameLink link)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    WriteRawBytes(bw, new byte[] { 101, 0 });
                    WriteGuid(bw, link.srcid);
                    WriteDateTime(bw, link.timestmp);
                    WriteLengthPrefixedBytes(bw, link.physicLink);
                }
                return new Gardalor.ReusableArray<byte>(ms.ToArray());
            }
        }
        catch (ThreadAbortException)
        { }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "");
        }
        return null;
    }

    /// <summary>
    /// Writes no length and nothing at all for null or empty input, so it only suits fixed-size
    /// data such as the header and tag.
    /// </summary>
    public static void WriteRawBytes(BinaryWriter writer, byte[] data)
    {
        if (data != null && data.Length != 0)
        {
            writer.Write(data);
        }
    }

    /// <summary>
    /// Both null and empty arrays are stored as a single Int32 0, and both read back as null. For
    /// example, {7, 8} is written as Int32 2 followed by bytes 7 and 8, six bytes in total.
    /// </summary>
    public static void WriteLengthPrefixedBytes(BinaryWriter writer, byte[] data)
    {
        if (data != null && data.Length != 0)
        {
            writer.Write(data.Length);
            writer.Write(data);
        }
        else
        {
            writer.Write(0);
        }
    }

    public static byte[] ReadLengthPrefixedBytes(BinaryReader reader)
    {
        // A zero or negative count returns null without reading further. BinaryReader.ReadBytes
        // can return fewer bytes than requested if the stream ends first.
        var count = reader.ReadInt32();
        if (count > 0)
        {
            return reader.ReadBytes(count);
        }
        return null;
    }

    public static void WriteDateTime(BinaryWriter writer, DateTime data)
    {
        // ToBinary packs the ticks and the DateTimeKind into one Int64, which FromBinary unpacks
        // on read.
        writer.Write(data.ToBinary());
    }

    public static DateTime ReadDateTime(BinaryReader reader)
    {
        return DateTime.FromBinary(reader.ReadInt64());
    }

    public static void WriteGuid(BinaryWriter writer, Guid guid)
    {
        // Produces the 16-byte order that the Guid(byte[]) constructor in ReadGuid expects.
        writer.Write(guid.ToByteArray());
    }

    public static Guid ReadGuid(BinaryReader reader)
    {
        var buffer = GuidBuffer.Value;
        // Reads directly from the underlying stream into the per-thread buffer, which is then
        // copied into the returned Guid.
        reader.BaseStream.Read(buffer, 0, 16);
        return new Guid(buffer);
    }

    public static void WriteRectangleF(BinaryWriter writer, System.Drawing.RectangleF data)
    {
        // Stored as four singles, 16 bytes in total. ReadRectangleF passes them back in the same
        // order to the (x, y, width, height) constructor, where Left and Top are X and Y.
        writer.Write(data.Left);
        writer.Write(data.Top);
        writer.Write(data.Width);
        writer.Write(data.Height);

    }

    public static System.Drawing.RectangleF ReadRectangleF(BinaryReader reader)
    {
        return new System.Drawing.RectangleF(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
    }

    public static void WriteBool(BinaryWriter writer, bool data)
    {
        // BinaryWriter stores a bool as a single byte.
        writer.Write(data);
    }

    public static bool ReadBool(BinaryReader reader)
    {
        return reader.ReadBoolean();
    }

    public static void WriteByte(BinaryWriter writer, byte data)
    {
        writer.Write(data);
    }

    public static byte ReadByte(BinaryReader reader)
    {
        return reader.ReadByte();
    }

    public static void WriteInt16(BinaryWriter writer, short data)
    {
        // Written as two bytes, little-endian, as BinaryWriter does for all integer types.
        writer.Write(data);
    }

    public static short ReadInt16(BinaryReader reader)
    {
        return reader.ReadInt16();
    }


    public static void WriteInt32(BinaryWriter writer, int data)
    {
        // Four bytes. This is the width of the dependency count and of every length prefix in the
        // layout.
        writer.Write(data);
    }

    public static int ReadInt32(BinaryReader reader)
    {
        return reader.ReadInt32();
    }


    public static void WriteInt64(BinaryWriter writer, long data)
    {
        // Eight bytes, used for the sequence numbers and for the dependency count in the new
        // layout.
        writer.Write(data);
    }

    public static long ReadInt64(BinaryReader reader)
    {
        return reader.ReadInt64();
    }
}
