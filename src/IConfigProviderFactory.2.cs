/*
 * Service that resolves a frames receiver factory against a node tree, and from server URLs and
 * auth info opens a videowall config session or a single-user config provider.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;

public interface IConfigProviderFactory : IService
{
    IFramesReceiverFactory ResolveConnection(INodeTree nodeTree, IFramesReceiverFactory framesReceiverFactory);
    IVideowallConfigStore CreateSession(AuthInfo authInfo, ServerUrls serverUrls);
    ISingleUserConfigProvider CreateSingleUserConfigProvider(ServerUrls serverUrls, AuthInfo authInfo);
}
