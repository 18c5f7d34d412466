/// <summary>
/// Connection contract that sends requests returning a typed response, and commands returning
/// nothing.
/// </summary>
public interface IServerConnection
{
    TResponse SendRequest<TResponse>(Gardalor.ClientServer.ServerRequest request);

    void SendCommand(Gardalor.ClientServer.CommandRequest request);
}
