/*
 * Service that resolves a raw frames provider reference through a locator, or returns the default
 * one.
 */
using Gardalor;

public interface IProviderLookup : IService
{
    RawFramesProviderRef GetProvider(IRawFramesProviderLocator locator);
    RawFramesProviderRef GetDefaultProvider();
}
