using System.IO;

/// <summary>
/// Hands the request processors (SingleObjectRequestProcessor, StreamedRequestProcessor) the writer
/// of their reply stream, as ApplicationHost.CoreServices.GetStreamWriterFactory resolves it.
/// </summary>
public class StreamWriterFactory : IStreamWriterFactory
{
	public IStreamWriter CreateWriter(Stream stream, int level = 5, int options = 0)
	{
		return new WindowedStreamWriter(stream, level, options);
	}

	/// <summary>
	/// The writers need nothing prepared beforehand.
	/// </summary>
	public bool IsReady()
	{
		return true;
	}
}
