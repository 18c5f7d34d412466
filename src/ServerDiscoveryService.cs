/*
 * Tracks servers announced over UPnP and exposes them as ServerEndpoint values. Start records this
 * machine's unicast addresses, then starts a MacroscopServerDiscovery whose add and remove events
 * drive the two handlers. The handlers keep _cpMacroscopServers and _servers as parallel lists,
 * changing them at matching positions under _instLock, and raise ServerFound or ServerLost for
 * each change. A server found on one of the local addresses is recorded as 127.0.0.1.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Linq;
using Gardalor.Upnp;


public class ServerDiscoveryService
{
    private MacroscopServerDiscovery _macroscopServerDiscovery;

    public event Action<ServerEndpoint> ServerFound;
    public event Action<ServerEndpoint> ServerLost;

    /// <summary>
    /// Text forms of this machine's unicast addresses, filled by Start and read by the add handler
    /// to recognise local servers.
    /// </summary>
    private readonly List<String> _localIpAddresses = new List<string>();  
    private readonly List<CpMacroscopServer> _cpMacroscopServers = new List<CpMacroscopServer>();
    private readonly List<ServerEndpoint> _servers = new List<ServerEndpoint>();

    private readonly object _instLock = new object();

    /// <summary>
    /// Returns the live list itself, not a copy, so readers see later additions and removals, which
    /// happen under _instLock.
    /// </summary>
    public List<ServerEndpoint> Servers
    {
        get { return _servers; }
    }

    public void Start()
    {
        // A second Start does nothing once the discovery object exists.
        if (_macroscopServerDiscovery != null)
        {
            return;
        }

        try
        {
            _localIpAddresses.Clear();
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var unicastIpAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    _localIpAddresses.Add(unicastIpAddressInformation.Address.ToString());
                }
            }
        }
        catch (Exception exc)
        {
            // A failure while reading interfaces is logged and discovery still starts with
            // whatever addresses were gathered, so a local server may then be recorded by its
            // remote address.
            ErrorLogger.LogHandledExceptionEx(exc, string.Empty);
        }

        _macroscopServerDiscovery = new MacroscopServerDiscovery();
        _macroscopServerDiscovery.OnAddedDevice += MacroscopServerDiscovery_OnAddedDevice;
        _macroscopServerDiscovery.OnRemovedDevice += MacroscopServerDiscovery_OnRemovedDevice;
        
        try
        {
            _macroscopServerDiscovery.Start();
        }
        catch (NullReferenceException exc)
        {
            // Only NullReferenceException from starting is caught and logged; other exceptions
            // reach the caller of Start.
            ErrorLogger.LogWarning(exc.Message + " : " + exc.StackTrace);
        }
    }

    private void MacroscopServerDiscovery_OnAddedDevice(MacroscopServerDiscovery sender, Intel.UPNP.UPnPDevice dev)
    {
        try
        {
            // Takes the device's first service named SERVICE_NAME; if there is none, the indexing
            // throws and the outer catch logs it.
            var cpServer = new CpMacroscopServer(dev.GetServices(CpMacroscopServer.SERVICE_NAME)[0]);
            if (cpServer.GetUPnPService() == null || cpServer.GetUPnPService().ParentDevice == null)
            {
                return;
            }

            try
            {
                lock (_instLock)
                {
                    // The remote address is lowercased before being looked up among the recorded
                    // local address texts.
                    var isLocal = !string.IsNullOrEmpty(dev.RemoteEndPoint.Address.ToString()) &&
                                  _localIpAddresses.Contains(dev.RemoteEndPoint.Address.ToString().ToLowerInvariant());
                    
                    var custPort = dev.GetCustomFieldFromDescription("ServPort", "root");
                    // The port comes from the ServPort field of the device description; a device
                    // without a numeric value there is ignored.
                    if (!int.TryParse(custPort, out var port))
                    {
                        return;
                    }

                    var productTypeVersion = cpServer.GetUPnPService().ParentDevice.ModelNumber;
                    var osType = cpServer.GetUPnPService().ParentDevice.ModelName;
                    
                    var addr = new ServerEndpoint(isLocal ? "127.0.0.1" : dev.RemoteEndPoint.Address.ToString(), port, productTypeVersion, osType);

                    var baseAddress = addr.GetEndpointText();
                    if (_servers.Any(server => server.GetEndpointText().Equals(baseAddress)))
                    {
                        return;
                    }
                    
                    // Both lists grow together, so an index in one names the same server in the
                    // other; the removal handler relies on this.
                    _cpMacroscopServers.Add(cpServer);
                    _servers.Add(addr);
                    
                    // Subscribers run while _instLock is held.
                    ServerFound?.Invoke(addr);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogHandledExceptionEx(ex, "");
            }
        }
        catch (Exception exc)
        {
            ErrorLogger.LogHandledExceptionEx(exc, "");
        }
    }

    private void MacroscopServerDiscovery_OnRemovedDevice(MacroscopServerDiscovery sender, Intel.UPNP.UPnPDevice dev)
    {
        try
        {
            var cpServer = new CpMacroscopServer(dev.GetServices(CpMacroscopServer.SERVICE_NAME)[0]);
            if (cpServer.GetUPnPService() != null && cpServer.GetUPnPService().ParentDevice != null)
            {
                {
                    try
                    {
                        lock (_instLock)
                        {
                            CpMacroscopServer server = null;
                            // The loop does not stop at a match, so if several entries share the
                            // UniqueDeviceName the last one is taken.
                            foreach (var cpMacroscopServer in _cpMacroscopServers)
                            {
                                if (cpMacroscopServer?.GetUPnPService() != null && cpMacroscopServer.GetUPnPService().ParentDevice != null &&
                                    cpMacroscopServer.GetUPnPService().ParentDevice.UniqueDeviceName == cpServer.GetUPnPService().ParentDevice.UniqueDeviceName)
                                {
                                    server = cpMacroscopServer;
                                }
                            }

                            if (server != null)
                            {
                                var index = _cpMacroscopServers.IndexOf(server);
                                if (index >= 0)
                                {
                                    _cpMacroscopServers.RemoveAt(index);
                                    // If _servers is shorter than the index, the control entry is
                                    // removed without raising ServerLost.
                                    if (_servers.Count <= index)
                                    {
                                        return;
                                    }

                                    // ServerLost is raised before removal, while the endpoint is
                                    // still in Servers.
                                    ServerLost?.Invoke(_servers[index]);
                                    _servers.RemoveAt(index);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ErrorLogger.LogHandledExceptionEx(exc, "");
                    }
                }
            }
        }
        catch (Exception exc)
        {
            ErrorLogger.LogHandledExceptionEx(exc, "");
        }
    }
}
