/*
 * Storage monitor contract that takes a single string message to write.
 */
using Gardalor;

public interface StorageMonitor
{
	void WriteMessage(string message);
}
