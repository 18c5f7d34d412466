/*
 * Factory wrapping a Stream in an IStreamWriter, with capacity defaulting to 5 and reserve to 0.
 */
using System.IO;

public interface IStreamWrapperFactory
{
	IStreamWriter CreateWriter(Stream stream, int capacity = 5, int reserve = 0);
}
