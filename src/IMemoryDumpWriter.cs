/// <summary>
/// Writes a dump of the process memory to a file, for the deep-logging diagnostics of LogHost.
/// </summary>
public interface IMemoryDumpWriter
{
	void WriteMemoryDump(string filePath);
}
