/*
 * Holds one encoded media frame: its header, optional metadata, a payload held as IReferencedBytes
 * and the archive it belongs to. Every way of getting an instance passes through the private
 * constructor, so each packet holds its own payload copy and releases it in Dispose.
 * SerializeInto, Deserialize and SerializedLength share one layout: header block, frame id,
 * format, metadata length and bytes, payload length and bytes, then a four-byte flag slot.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public class MediaPacket : IDisposable, Gardalor.IReferencedData
{
    public ArchiveIdentity Archive;
    public readonly FrameInfo Header;
    public readonly Gardalor.IReferencedBytes Payload;
    public readonly byte[] Metadata;
    public bool HasSubFrames { get { return Header.DependenciesCount > 0; } }

    public static MediaPacket Create(ArchiveIdentity archive, FrameInfo header, byte[] metadata, Gardalor.IReferencedBytes payload)
    {
        return new MediaPacket(archive, header, metadata, payload);
    }

    public static MediaPacket Create(ArchiveIdentity archive, FrameInfo header, byte[] metadata, byte[] payload)
    {
        return new MediaPacket(archive, header, metadata, ReferencedBytesExtensions.ToIReferencedBytes(payload));
    }

    MediaPacket(ArchiveIdentity archive, FrameInfo header, byte[] metadata, Gardalor.IReferencedBytes payload) {
        if (payload == null) throw new ArgumentNullException("payload");

        Archive = archive;
        Header = header;
        Metadata = metadata;
        // The packet keeps the copy made here rather than the caller's instance, and Dispose
        // releases only this copy; a null metadata array is allowed.
        Payload = payload.CreateReferencedBytesCopy();
    }

    public MediaPacket CloneAsPacket()
    {
        return (MediaPacket)CreateReferencedCopy();
    }

    public Gardalor.IReferencedData CreateReferencedCopy()
    {
        // Goes back through the constructor, so the clone gets a fresh payload copy but shares the
        // same Metadata array and header.
        return Create(Archive, Header, Metadata, Payload);
    }

    public static MediaPacket Deserialize(byte[] data) {
        Gardalor.FrameEncodingFormats format;
        Gardalor.RealTimeFrameProviding.FrameId frameId = default(Gardalor.RealTimeFrameProviding.FrameId);
        byte[] metadata;
        var offset = 0;
        int length;
        // ReadHeader moves offset past the header block and yields a length that later decides
        // whether the trailing flag is present.
        HeaderCodec.ReadHeader(data, ref offset, out length);
        frameId.FromByteArray(data, offset);
        offset += FrameId.Length;
        format = (Gardalor.FrameEncodingFormats)BitConverter.ToInt32(data, offset);
        offset += sizeof(Gardalor.FrameEncodingFormats);
        var metadataLength = BitConverter.ToInt32(data, offset);
        offset += sizeof(int);

        // A zero or negative length means no metadata, so null metadata round-trips as null and an
        // empty array also comes back as null.
        if (metadataLength > 0)
        {
            if (metadataLength > data.Length - offset)
                throw new ArgumentException("Metadata length exceeds the packet size.", "data");
            metadata = new byte[metadataLength];
            Buffer.BlockCopy(data, offset, metadata, 0, metadataLength);
            offset += metadataLength;
        }
        else
        {
            metadata = null;
        }

        var payloadLength = BitConverter.ToInt32(data, offset);
        offset += sizeof(int);
        // Both length checks reject a packet whose declared sizes run past the end of data,
        // throwing ArgumentException before any out-of-range copy.
        if (payloadLength < 0 || payloadLength > data.Length - offset)
            throw new ArgumentException("Payload length exceeds the packet size.", "data");
        var payloadBytes = new byte[payloadLength];
        Buffer.BlockCopy(data, offset, payloadBytes, 0, payloadLength);
        offset += payloadLength;

        var ressting = new bool?();
        // The flag is read only when the header length exceeds what has been consumed, otherwise
        // it stays null; one byte is read but four are skipped, matching the slot SerializeInto
        // reserves.
        if (length > offset)
        {
            ressting = BitConverter.ToBoolean(data, offset);
            offset += sizeof(int);
        }

        // The timestamp and archive are not serialized, so the result carries DateTime.MinValue
        // and a default ArchiveIdentity.
        var header = new FrameInfo(DateTime.MinValue, frameId, -1, format, ressting);
        var payload = ReferencedBytesExtensions.ToIReferencedBytes(payloadBytes);

        return new MediaPacket(default(ArchiveIdentity), header, metadata, payload);
    }

    public void SerializeInto(byte[] buffer, int offset) {
        var position = offset;

        HeaderCodec.PutPresenceMarkerAndVersion(buffer, ref position, SerializedLength);
        Buffer.BlockCopy(Header.FrameId.ToByteArray(), 0, buffer, position, FrameId.Length);
        position += FrameId.Length;
        Buffer.BlockCopy(BitConverter.GetBytes((int)Header.EncodingFormat), 0, buffer, position, sizeof(Gardalor.FrameEncodingFormats));
        position += sizeof(Gardalor.FrameEncodingFormats);

        Buffer.BlockCopy(BitConverter.GetBytes(Metadata == null ? 0 : Metadata.Length), 0, buffer, position, sizeof(int));
        position += sizeof(int);
        if (Metadata != null)
        {
            Buffer.BlockCopy(Metadata, 0, buffer, position, Metadata.Length);
            position += Metadata.Length;
        }

        Buffer.BlockCopy(BitConverter.GetBytes(Payload.Length), 0, buffer, position, sizeof(int));
        position += sizeof(int);
        Buffer.BlockCopy(Payload.Buffer, Payload.Offset, buffer, position, Payload.Length);
        position += Payload.Length;

        // The flag takes one byte of a four-byte slot; the other three bytes of buffer are left
        // unchanged.
        buffer[position] = Convert.ToByte(Header.HasBFrames);
        position += sizeof(int);
    }

    /// <summary>
    /// Example: no metadata and a 10-byte payload give HeaderLength + FrameId.Length + 4 + 4 + 0 +
    /// 4 + 10 + 4, that is the fixed parts plus 26 bytes.
    /// </summary>
    public int SerializedLength {
        get {
            var metadataLength = Metadata?.Length ?? 0;
            return HeaderCodec.HeaderLength
                + FrameId.Length   //sizeof(RealTimeFrameProviding.FrameId)
                + 4   //sizeof(Alarus.FrameEncodingFormats)
                + 4   //sizeof(int)
                + metadataLength
                + 4   //sizeof(int)
                + Payload.Length
                + 4; //sizeof(int)
        }
    }

    public void Dispose() {
        Payload.Dispose();
    }
}
