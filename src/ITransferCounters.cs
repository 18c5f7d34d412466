/// <summary>
/// Read-only counts of bytes sent and received, as 64-bit values.
/// </summary>
public interface ITransferCounters
{
	long BytesSent { get; }
	long BytesReceived { get; }
}
