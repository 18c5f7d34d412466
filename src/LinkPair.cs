/*
 * Holds a long id with a time and converts them to and from a 16-byte layout. The id takes the
 * first 8 bytes and the DateTime.ToBinary value takes the next 8.
 */
using System;
using System.Text;

/// <summary>
/// Pair of an identifier and a time mark
/// </summary>
public class LinkPair
{
    /// <summary>
    /// Identifier
    /// </summary>
    public readonly long Id;
    /// <summary>
    /// Time mark
    /// </summary>
    public readonly DateTime Time;

    public LinkPair(long id, DateTime time)
    {
        this.Id = id;
        this.Time = time;
    }

    /// <summary>
    /// Reads the id at offset and the time at offset + 8, so src needs 16 bytes from offset. A
    /// shorter array makes BitConverter throw.
    /// </summary>
    public LinkPair(byte[] src, int offset)
    {
        Id = BitConverter.ToInt64(src, offset);
        offset += 8;
        long tmp = BitConverter.ToInt64(src, offset);
        this.Time = DateTime.FromBinary(tmp);
    }

    /// <summary>
    /// Logs any failure and returns null instead of throwing.
    /// </summary>
    public byte[] ToByteArray()
    {
        try
        {
            byte[] ret = new byte[ArraySize];
            Buffer.BlockCopy(BitConverter.GetBytes(this.Id), 0, ret, 0, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(this.Time.ToBinary()), 0, ret, 8, 8);
            return ret;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error when converting LinkPAIR into an array byte.");
            return null;
        }
    }

    /// <summary>
    /// Two 8-byte fields, so 16 bytes.
    /// </summary>
    public static int ArraySize = 2 * 8;
}
