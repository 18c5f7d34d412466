/// <summary>
/// Read-only contract exposing two 64-bit counters, one for received bytes and one for sent bytes.
/// </summary>
public interface IByteCounters
{
	long ReceivedBytes { get; }
	long SentBytes { get; }
}
