/*
 * Service contracts describing a display name, or a name, version, vendor and port.
 */
using Gardalor;

public interface IDisplayNameProvider : IService
{
    string DisplayName { get; }
}


public interface IServiceInfo : IService
{
    string Name { get; }
    string DisplayVersion { get; }
    string Vendor { get; }
    int Port { get; }
}
