/*
 * Holds one frame's header, optional raw bytes and a reference-counted payload, and converts it to
 * and from a flat byte layout. The factory and copy methods all go through the private
 * constructor, which takes its own payload reference that Dispose later releases. WriteTo writes,
 * in order, a total-length prefix, the frame id, the encoding format, a length-prefixed raw block,
 * a length-prefixed payload and, only when the header marks the frame header as not present, a
 * trailing 4-byte flag. Deserialize reads the same order back, and SerializedLength must agree
 * with WriteTo so callers can size the buffer first.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public class FrameMessage : IDisposable, IReferencedData
{
    /// <summary>
    /// Mutable and not part of the serialized layout; Deserialize leaves it at its default value.
    /// </summary>
    public ArchiveMediaKey MediaKey;

    public readonly FrameHeader Header;

    public readonly IReferencedBytes Payload;

    public readonly byte[] RawData;

    public bool HasRecords => Header.IFrameIndex > 0;

    public static FrameMessage Create(ArchiveMediaKey mediaKey, FrameHeader header, byte[] rawData, IReferencedBytes payload)
    {
        return new FrameMessage(mediaKey, header, rawData, payload);
    }

    public static FrameMessage Create(ArchiveMediaKey mediaKey, FrameHeader header, byte[] rawData, byte[] payload)
    {
        return new FrameMessage(mediaKey, header, rawData, ReferencedBytesExtensions.ToReferencedBytes(payload));
    }

    private FrameMessage(ArchiveMediaKey mediaKey, FrameHeader header, byte[] rawData, IReferencedBytes payload)
    {
        // Every instance is built here: a null payload is rejected, while a null rawData is
        // allowed and serializes as a zero length.
        if (payload is null)
            throw new ArgumentNullException("payload");

        MediaKey = mediaKey;
        Header = header;
        RawData = rawData;
        // Dispose acts on this copy, not on the object the caller passed in, which the caller
        // still owns.
        Payload = payload.CreateReferencedBytesCopy();
    }

    public FrameMessage CreateCopy()
    {
        return (FrameMessage)CreateReferencedCopy();
    }

    public IReferencedData CreateReferencedCopy()
    {
        // The new message shares the same RawData array and gets a fresh payload reference through
        // the constructor.
        return Create(MediaKey, Header, RawData, Payload);
    }

    public static FrameMessage Deserialize(byte[] buffer)
    {
        var frameId = new FrameId();
        byte[] rawData;
        var offset = 0;

        int length;
        // The prefix is the full serialized length, counting the prefix itself, so comparing it
        // with offset below shows whether the optional trailing flag is present.
        Converter.GetInt(buffer, ref offset, out length);

        frameId.FromByteArray(buffer, offset);
        offset += FrameId.Length;

        var encodingFormat = (FrameEncodingFormats)BitConverter.ToInt32(buffer, offset);
        offset += 4;

        var rawDataLength = BitConverter.ToInt32(buffer, offset);
        offset += 4;

        // Zero or negative lengths give null RawData, which matches WriteTo writing 0 for null.
        if (rawDataLength > 0)
        {
            if (rawDataLength > buffer.Length - offset)
                throw new ArgumentException("Raw data length exceeds buffer size.", "buffer");

            rawData = new byte[rawDataLength];
            Buffer.BlockCopy(buffer, offset, rawData, 0, rawDataLength);
            offset += rawDataLength;
        }
        else
            rawData = null;

        int dataLength = BitConverter.ToInt32(buffer, offset);
        offset += 4;

        if (dataLength < 0 || dataLength > buffer.Length - offset)
            throw new ArgumentException("Payload length exceeds buffer size.", "buffer");

        var payloadArray = new byte[dataLength];
        Buffer.BlockCopy(buffer, offset, payloadArray, 0, dataLength);

        offset += dataLength;

        var isFramePresent = false;
        if (length > offset)
        {
            // Only the first of the four flag bytes is read as a Boolean, but all four are
            // skipped.
            isFramePresent = BitConverter.ToBoolean(buffer, offset);
            offset += 4;
        }

        // Timestamp and media key are not in the layout, so fixed defaults fill them.
        var header = new FrameHeader(DateTime.MinValue, frameId, -1, encodingFormat, isFramePresent);
        var payload = ReferencedBytesExtensions.ToReferencedBytes(payloadArray);
        return new FrameMessage(default(ArchiveMediaKey), header, rawData, payload);
    }

    /// <summary>
    /// The buffer must hold at least SerializedLength bytes after offset.
    /// </summary>
    public void WriteTo(byte[] buffer, int offset)
    {
        int localOffset = offset;
        Converter.SetInt(buffer, ref localOffset, SerializedLength);

        Buffer.BlockCopy(Header.FrameId.ToByteArray(), 0, buffer, localOffset, FrameId.Length);
        localOffset += FrameId.Length;

        Buffer.BlockCopy(BitConverter.GetBytes((int)Header.Format), 0, buffer, localOffset, 4);
        localOffset += 4;

        Buffer.BlockCopy(BitConverter.GetBytes(RawData == null ? 0 : RawData.Length), 0, buffer, localOffset, 4);
        localOffset += 4;
        if (RawData != null)
        {
            Buffer.BlockCopy(RawData, 0, buffer, localOffset, RawData.Length);
            localOffset += RawData.Length;
        }

        Buffer.BlockCopy(BitConverter.GetBytes(Payload.Length), 0, buffer, localOffset, 4);
        localOffset += 4;

        Buffer.BlockCopy(Payload.Buffer, Payload.Offset, buffer, localOffset, Payload.Length);
        localOffset += Payload.Length;

        if (Header.IsFrameHeaderNotPresent)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(Header.IsFrameHeaderNotPresent ? 1 : 0), 0, buffer, localOffset, 4);
            localOffset += 4;
        }
    }

    public int SerializedLength
    {
        get
        {
            var rawDataLength = RawData?.Length ?? 0;
            var header = Header.IsFrameHeaderNotPresent ? 4 : 0;
            // Example: 10 raw bytes, 100 payload bytes and no flag give IntLength + FrameId.Length
            // + 122.
            return Converter.IntLength + FrameId.Length + 4 + 4 + rawDataLength + 4 + Payload.Length + header;
        }
    }

    public void Dispose()
    {
        Payload.Dispose();
    }
}
