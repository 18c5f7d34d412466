/// <summary>
/// Read-only totals of bytes received and bytes sent, as 64-bit counts.
/// </summary>
public interface ITrafficCounter
{
    long BytesReceived { get; }
    long BytesSent { get; }
}
