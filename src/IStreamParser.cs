/*
 * Parses a Stream into an IPayloadSender, with capacity defaulting to 5 and offset to 0.
 */
using System.IO;

public interface IStreamParser
{
    IPayloadSender ParseStream(Stream stream, int capacity = 5, int offset = 0);
}
