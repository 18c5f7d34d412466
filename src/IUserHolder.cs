/// <summary>
/// Holds the user a request runs for; IRequestProcessor2.SetParameters hands it to a processor.
/// </summary>
public interface IUserHolder
{
    Gardalor.Config.User User { get; set; }

    // What the workers read of the request's context: the client's connection, its address and the
    // transport the request came in on.
    ClientConnectionInfo ClientData { get; }
    string RemoteAddress { get; }
    Gardalor.ClientServer.NetworkType TransportType { get; }
}
