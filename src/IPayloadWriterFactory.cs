/*
 * Creates an IPayloadSender over a stream, with a default queue size of 5 and a default timeout of
 * 0.
 */
using System.IO;

public interface IPayloadWriterFactory
{
    IPayloadSender CreateWriter(Stream stream, int maxQueueSize = 5, int timeout = 0);
}
