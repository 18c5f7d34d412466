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
    /// Every serialized frame or link starts with four bytes of value 2. Buffers produced by the
    /// BinarySerializer fallback in Serialize do not, so Deserialize returns null for them.
    /// </summary>
    public static bool HasFrameHeader(Gardalor.ReusableArray<byte> a)
    {
        if (a != null && a.Length > 4 && a[0] == 2 && a[1] == 2 && a[2] == 2 && a[3] == 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Dispatches on the two-byte tag after the header: 10 MJPEG, 210 NMJPEG, 50 H264P, 40 H264I,
    /// 30 MPEG4P, 20 MPEG4I, 101 FrameLink, 100 FramePartLink. The second tag byte is always 0. An
    /// unknown tag, a short buffer or any read failure gives null instead of an exception.
    /// </summary>
    public static object Deserialize(Gardalor.ReusableArray<byte> a)
    {
        try
        {
            if (!HasFrameHeader(a))
            {
                return null;
            }
            var offset = 4;
            // The two tag bytes after the header must exist. Buffers of exactly 5 or 6 bytes pass
            // HasFrameHeader but still yield null.
            if (a.Length > 6)
            {
                if (a[offset] == 10 && a[offset + 1] == 0)// MJPEG
                {
                    offset += 2;
                    // The stream covers only the used slice of the pooled buffer. Position is
                    // relative to a.Offset, so offset 6 skips the four header bytes and the two
                    // tag bytes.
                    using (var ms = new MemoryStream(a.Data, a.Offset, a.Length))
                    {
                        var rawFrame = RawFrameWrapper.CreateFromRawFrame(new RawMJPEGFrame());
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            ReadFrameBinaryData(rawFrame, br);
                        }
                        return rawFrame;
                    }
                }
                else if (a[offset] == 210 && a[offset + 1] == 0)// NMJPEG
                {
                    offset += 2;
                    using (var ms = new MemoryStream(a.Data, a.Offset, a.Length))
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
                else if (a[offset] == 50 && a[offset + 1] == 0)// H264P
                {
                    offset += 2;
                    using (var ms = new MemoryStream(a.Data, a.Offset, a.Length))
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
                else if (a[offset] == 40 && a[offset + 1] == 0)// H264I
                {
                    offset += 2;
                    using (var ms = new MemoryStream(a.Data, a.Offset, a.Length))
                    {
                        var rawIframe = new RawH264IFrame();
                        var rawFrame = RawFrameWrapper.CreateFromRawFrame(rawIframe);
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            ReadFrameBinaryData(rawFrame, br);
                            // Key frames carry their codec init data after the common block. It is
                            // read last because the writer appends it after WriteFrameBinaryData.
                            rawIframe.SpecInitData = ReadLengthPrefixedBytes(br);
                        }
                        return rawFrame;
                    }
                }
                else if (a[offset] == 30 && a[offset + 1] == 0)// MPEG4P
                {
                    offset += 2;
                    using (var ms = new MemoryStream(a.Data, a.Offset, a.Length))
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
                else if (a[offset] == 20 && a[offset + 1] == 0)// MPEG4I
                {
                    offset += 2;
                    using (var ms = new MemoryStream(a.Data, a.Offset, a.Length))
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
                else if (a[offset] == 101 && a[offset + 1] == 0)// LINKF
                {
                    offset += 2;
                    using (var ms = new MemoryStream(a.Data, a.Offset, a.Length))
                    {
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            var partUid = ReadGuid(br);
                            var timestmp = ReadDateTime(br);
                            var physicLink = ReadLengthPrefixedBytes(br);
                            return new FrameLink(partUid, timestmp, physicLink);
                        }
                    }
                }
                else if (a[offset] == 100 && a[offset + 1] == 0)// LINKP
                {
                    offset += 2;
                    using (var ms = new MemoryStream(a.Data, a.Offset, a.Length))
                    {
                        ms.Position = offset;
                        using (var br = new BinaryReader(ms))
                        {
                            var srcid = ReadGuid(br);
                            var timestmp = ReadDateTime(br);
                            var physicLink = ReadLengthPrefixedBytes(br);
                            var id = ReadGuid(br);
                            var PositionF = ReadRectangleF(br);
                            var index = ReadLengthPrefixedBytes(br);
                            // Field order here must match SerializeFramePartLink: srcid,
                            // timestamp, physicLink, id, rectangle, index. Note that srcid is read
                            // first but passed to the constructor second.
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
            LogHost.LogException(exc, "");
        }
        return null;
    }

    /// <summary>
    /// Each thread gets its own 16-byte buffer, so concurrent ReadGuid calls do not overwrite each
    /// other's bytes.
    /// </summary>
    static readonly ThreadLocal<byte[]> GuidBuffer = new ThreadLocal<byte[]>(() => { return new byte[16]; });

    /// <summary>
    /// Reads the block written by WriteFrameBinaryData, in the same order: sequence id, number in
    /// sequence, timestamp, dependency count, then optional dependency data. Any change to the
    /// order must be made on both sides.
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
            // A sequence id equal to the marker means the newer layout. The Int64 after it carries
            // the real dependency count, and the next Guid/Int64 pair is the previous frame.
            // Otherwise the count read above is taken as the dependency count, and the last pair
            // the loop reads becomes PrevFrameId.
            if (seqId == RawFrameWrapper.MarkerOfNewFormat)
            {
                rawFrame.DependenciesCount = (int)numInSeq;
                seqId = ReadGuid(br);
                numInSeq = ReadInt64(br);
            }
            else
            {
                rawFrame.DependenciesCount = DependenciesCount;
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
    /// Each dedicated serializer returns null if writing throws. The exception is logged rather
    /// than rethrown.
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
            // Formats without a dedicated layout fall back to the general BinarySerializer. The
            // result has no 2,2,2,2 header.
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
                    // NMJPEG frames share this serializer with MJPEG and differ only in the tag,
                    // 210 instead of 10.
                    WriteRawBytes(bw, frame.Frame is RawNMJPEGFrame ? new byte[] { 210, 0 } : new byte[] { 10, 0 });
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

    private static void WriteFrameBinaryData(RawFrameWrapper rawFrame, BinaryWriter br)
    {
        WriteGuid(br, rawFrame.Id.SeqId);
        WriteInt64(br, rawFrame.Id.NumInSeq);
        WriteDateTime(br, rawFrame.TimeStamp);

        if (rawFrame.PrevFrameId.HasValue)
        {
            // The newer layout always writes 2 here, so readers take the "count > 0" branch and
            // then find the marker. The actual DependenciesCount travels in the Int64 after the
            // marker, not in this Int32.
            WriteInt32(br, 2);
            WriteGuid(br, RawFrameWrapper.MarkerOfNewFormat);
            WriteInt64(br, rawFrame.DependenciesCount);
            WriteGuid(br, rawFrame.PrevFrameId.Value.SeqId);
            WriteInt64(br, rawFrame.PrevFrameId.Value.NumInSeq);
        }
        else
        {
            // The int literal writes a 4-byte zero, matching ReadInt32 on the reading side. With
            // no previous frame, the frame block is 16+8+8+4 = 36 bytes; with one it is
            // 36+16+8+16+8 = 84 bytes.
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

    public static Gardalor.ReusableArray<byte> SerializeFramePartLink(FramePartLink a)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    WriteRawBytes(bw, new byte[] { 100, 0 });
                    WriteGuid(bw, a.srcid);
                    WriteDateTime(bw, a.timestmp);
                    WriteLengthPrefixedBytes(bw, a.physicLink);
                    WriteGuid(bw, a.id);
                    WriteRectangleF(bw, a.PositionF);
                    WriteLengthPrefixedBytes(bw, a.index);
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



    public static Gardalor.ReusableArray<byte> SerializeFrameLink(FrameLink a)
    {
        try
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    WriteRawBytes(bw, new byte[] { 2, 2, 2, 2 });
                    WriteRawBytes(bw, new byte[] { 101, 0 });
                    WriteGuid(bw, a.srcid);
                    WriteDateTime(bw, a.timestmp);
                    WriteLengthPrefixedBytes(bw, a.physicLink);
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
    /// Writes bytes with no length prefix. Null or empty input writes nothing, so only fixed-size
    /// tags and headers should go through here.
    /// </summary>
    public static void WriteRawBytes(BinaryWriter a, byte[] b)
    {
        if (b != null && b.Length != 0)
        {
            a.Write(b);
        }
    }

    /// <summary>
    /// Null and empty arrays are both written as a single Int32 zero. For example, {7,8,9} becomes
    /// the length 3 (4 bytes) followed by 3 bytes, 7 bytes in total.
    /// </summary>
    public static void WriteLengthPrefixedBytes(BinaryWriter a, byte[] b)
    {
        if (b != null && b.Length != 0)
        {
            a.Write(b.Length);
            a.Write(b);
        }
        else
        {
            a.Write(0);
        }
    }

    /// <summary>
    /// A zero or negative count returns null, so an empty array written by WriteLengthPrefixedBytes
    /// comes back as null, not as an empty array.
    /// </summary>
    public static byte[] ReadLengthPrefixedBytes(BinaryReader a)
    {
        var count = a.ReadInt32();
        if (count > 0)
        {
            return a.ReadBytes(count);
        }
        return null;
    }

    /// <summary>
    /// ToBinary keeps the DateTime Kind together with the ticks, so FromBinary restores a local or
    /// UTC time as it was written.
    /// </summary>
    public static void WriteDateTime(BinaryWriter a, DateTime b)
    {
        a.Write(b.ToBinary());
    }

    public static DateTime ReadDateTime(BinaryReader a)
    {
        return DateTime.FromBinary(a.ReadInt64());
    }

    public static void WriteGuid(BinaryWriter a, Guid b)
    {
        a.Write(b.ToByteArray());
    }

    /// <summary>
    /// Reads straight from the base stream and always consumes 16 bytes, the size Guid.ToByteArray
    /// produces in WriteGuid.
    /// </summary>
    public static Guid ReadGuid(BinaryReader a)
    {
        var buffer = GuidBuffer.Value;
        a.BaseStream.Read(buffer, 0, 16);
        return new Guid(buffer);
    }

    /// <summary>
    /// Written as X, Y, Width, Height, the same order the RectangleF constructor in ReadRectangleF
    /// takes. Each value is a 4-byte float, 16 bytes in total.
    /// </summary>
    public static void WriteRectangleF(BinaryWriter a, System.Drawing.RectangleF b)
    {
        a.Write(b.Left);
        a.Write(b.Top);
        a.Write(b.Width);
        a.Write(b.Height);

    }

    public static System.Drawing.RectangleF ReadRectangleF(BinaryReader a)
    {
        return new System.Drawing.RectangleF(a.ReadSingle(), a.ReadSingle(), a.ReadSingle(), a.ReadSingle());
    }

    public static void WriteBool(BinaryWriter a, bool b)
    {
        a.Write(b);
    }

    public static bool ReadBool(BinaryReader a)
    {
        return a.ReadBoolean();
    }

    public static void WriteByte(BinaryWriter a, byte b)
    {
        a.Write(b);
    }

    public static byte ReadByte(BinaryReader a)
    {
        return a.ReadByte();
    }

    public static void WriteInt16(BinaryWriter a, short b)
    {
        a.Write(b);
    }

    public static short ReadInt16(BinaryReader a)
    {
        return a.ReadInt16();
    }


    public static void WriteInt32(BinaryWriter a, int b)
    {
        a.Write(b);
    }

    public static int ReadInt32(BinaryReader a)
    {
        return a.ReadInt32();
    }


    public static void WriteInt64(BinaryWriter a, long b)
    {
        a.Write(b);
    }

    public static long ReadInt64(BinaryReader a)
    {
        return a.ReadInt64();
    }
}
