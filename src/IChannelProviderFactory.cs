/*
 * Service that builds ChannelProviders from a frames-provider locator or returns the default ones.
 */
using Gardalor;

public interface IChannelProviderFactory: IService  {
	ChannelProviders CreateChannelProviders(IRawFramesProviderLocator locator);
	ChannelProviders GetDefaultChannelProviders();
}
