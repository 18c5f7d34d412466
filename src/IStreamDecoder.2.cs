/*
 * Decodes a stream into a payload writer; maxCount defaults to 5 and skipCount to 0.
 */
using System.IO;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;

public interface IStreamDecoder {
	IPayloadWriter DecodeStream(Stream stream, int maxCount = 5, int skipCount = 0);
}
