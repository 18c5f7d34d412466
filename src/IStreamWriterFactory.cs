/*
 * Creates stream writers over a stream; the level defaults to 5 and the options to 0.
 */
using System.IO;

public interface IStreamWriterFactory : Gardalor.IService
{
	IStreamWriter CreateWriter(Stream stream, int level = 5, int options = 0);
	bool IsReady();
}
