/*
 * Declares factories built from auth info and server URLs, a config store connection and a
 * single-user config provider, plus resolution of a frames receiver factory.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface ISingleUserConfigFactory : IService
{
	IVideowallConfigStore CreateServerConnection(AuthInfo authInfo, ServerUrls serverUrls);

	/// <summary>
	/// Takes server URLs before auth info, the reverse of CreateServerConnection.
	/// </summary>
	ISingleUserConfigProvider CreateSingleUserConfigProvider(ServerUrls serverUrls, AuthInfo authInfo);

	IFramesReceiverFactory ResolveConfigProvider(ISequenceProvider syncSmbCfg,
		IFramesReceiverFactory forceSyncSmbCfg);
}
