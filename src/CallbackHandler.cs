/// <summary>
/// Resolves a request handler for any IRequest type, with or without a user holder.
/// </summary>
public interface CallbackHandler
{
	IRequestHandler ResolveItemWithOptions<TRequest>( TRequest request, IUserHolder userHolder )
		where TRequest : IRequest;
	IRequestHandler ResolveItem<TRequest>( TRequest request ) where TRequest : IRequest;
}
