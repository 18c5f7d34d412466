/// <summary>
/// A single-method source that returns a network interface provider.
/// </summary>
public interface INetworkInterfaceSource
{
    INetworkInterfaceProvider GetSource();
}
