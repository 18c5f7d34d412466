/*
 * Decodes a stream into a payload writer, with attempts defaulting to 5 and offset to 0, and
 * reports whether decoding is supported.
 */
using Gardalor;
using System.IO;

public interface IStreamDecoder
{
	IPayloadWriter DecodeStream(Stream stream, int attempts = 5, int offset = 0);
	bool IsSupported();
}
