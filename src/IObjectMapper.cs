/// <summary>
/// Maps a connection-info object to a request processor, optionally with mapping options; both
/// methods are generic over the connection type.
/// </summary>
public interface IObjectMapper
{
    IRequestProcessor MapObjectWithOptions<TConnection>(TConnection connection, IMappingOptions options) where TConnection : IServerConnectionInfo;
    IRequestProcessor MapObject<TConnection>(TConnection connection) where TConnection : IServerConnectionInfo;
}
