/*
 * Asynchronously handles OAuth credentials, with cancellation, and yields a token provider refresh
 * result.
 */
using System.Threading;
using System.Threading.Tasks;

public interface IAsyncRequestHandler
{
    Task<TokenProviderRefreshResult> HandleAsync(OAuthCredentials credentials, CancellationToken cancellationToken);
}
