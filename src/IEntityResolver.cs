/// <summary>
/// Picks a request processor for a request, with or without a user context.
/// </summary>
public interface IEntityResolver
{
    IRequestProcessor Resolve<TRequest>(TRequest request, IUserContext userContext) where TRequest : IRequestContext;
    IRequestProcessor ResolveByType<TRequest>(TRequest request) where TRequest : IRequestContext;
}
