/// <summary>
/// Sends drive-hardware and network-adapter requests to the server, using the ServerUrls and
/// AuthInfo fixed at construction. The two list queries log any failure and rethrow it.
/// ValidateAdapter neither catches nor logs and returns whatever Exception SendCommand gives back.
/// </summary>
public class ServerRequestService : INetworkAdapterProvider
{
    public readonly Gardalor.ClientServer.ServerUrls ServerUrls;

    public readonly Gardalor.AuthInfo AuthInfo;

    public ServerRequestService(Gardalor.ClientServer.ServerUrls serverUrls, Gardalor.AuthInfo authInfo)
    {
        ServerUrls = serverUrls;
        AuthInfo = authInfo;
    }

    public System.Collections.Generic.List<Gardalor.DriveHardware> GetDriveHardwares(Gardalor.ClientServer.DriveHardwareRequest.SetDriveHardwaresAction action, string data)
    {
        try
        {
            using (ServerConnection connection = new ServerConnection(new Gardalor.ClientServer.DriveHardwareRequest(ServerUrls, AuthInfo, action, data)))
            {
                object result;
                object response;
                // KeepAliveEvent objects are read and discarded. The first object of any other
                // type becomes the result, and the cast below throws InvalidCastException if it is
                // not a DriveHardware list.
                do
                {
                    response = connection.ReceiveObject();
                    result = response;
                } while (response is Gardalor.ClientServer.KeepAliveEvent);
                return (System.Collections.Generic.List<Gardalor.DriveHardware>)result;
            }
        }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, "error get info about DriveHardware list");
            // A bare throw rethrows after logging and keeps the original stack trace for the
            // caller.
            throw;
        }
    }

    public System.Collections.Generic.List<Gardalor.NetworkAdapterInfo> GetNetworkAdapters()
    {
        try
        {
            return (System.Collections.Generic.List<Gardalor.NetworkAdapterInfo>)ServerConnection.SendRequest(new Gardalor.ClientServer.GetNetworkAdaptersRequest(ServerUrls, AuthInfo));
        }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, Localization.Strings.ConfigStorage.Errors.ErrorWhileReceivingNetoworkAdapters);
            throw;
        }
    }

    public System.Exception ValidateAdapter(Gardalor.NetworkAdapterInfo adapter)
    {
        // Nothing is caught or logged here, unlike in the two list methods above.
        return ServerConnection.SendCommand(new Gardalor.ClientServer.SetNetworkAdapterRequest(ServerUrls, AuthInfo, adapter));
    }
}
