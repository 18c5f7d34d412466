/*
 * Writes and reads a seven-byte header: a marker byte, the major and minor bytes, then a four-byte
 * version in BitConverter's machine byte order. Both methods advance the shared cursor, and
 * ReadHeader returns major and minor without checking them.
 */
using Gardalor.NewArchive;

public static class HeaderCodec
{
    public static void PutPresenceMarkerAndVersion(byte[] packet, ref int cursor, int version)
    {
        packet[cursor++] = PresenceMarker;
        packet[cursor++] = Header.Major;
        packet[cursor++] = Header.Minor;
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(version), 0, packet, cursor, 4);
        cursor += 4;
    }

    public static VersionedStuff ReadHeader(byte[] packet, ref int cursor, out int gotVersion)
    {
        // On a mismatch the exception is thrown after the cursor has already moved past the marker
        // byte.
        if (packet[cursor++] != PresenceMarker)
            throw new ArchiveInternalException("The presence marker is not found.");

        var ma = packet[cursor++];
        var mi = packet[cursor++];
        gotVersion = System.BitConverter.ToInt32(packet, cursor);
        cursor += 4;
        return new VersionedStuff {Major = ma, Minor = mi};
    }

    public static int HeaderLength
    {
        get { return 7; }
    }

    public static byte PresenceMarker = 31;
    public static VersionedStuff Header = new VersionedStuff{Major = 1, Minor = 11};
}
