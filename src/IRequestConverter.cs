/// <summary>
/// Converts a server connection, with or without a request context, into an IRequestProcessor.
/// </summary>
public interface IRequestConverter
{
    IRequestProcessor Convert<T>(T connection,
        IRequestContext context) where T : IServerConnection;

    IRequestProcessor ConvertTo<T>(T connection) where T : IServerConnection;
}
