public interface IEntityAuthorizer
{
    /// <summary>
    /// Authorizes on behalf of a given user context, unlike Authorize, which takes none.
    /// </summary>
    IRequestHandler AuthorizeFor<T>(T info, IUserContext context) where T : IServerConnectionInfo;
    IRequestHandler Authorize<T>(T info) where T : IServerConnectionInfo;
}
