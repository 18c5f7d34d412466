/// <summary>
/// Returns two providers, a buffer provider and a channel provider.
/// </summary>
public interface IProviderPair
{
    IVersionInfo2 GetBufferProvider();
    IChannelProvider GetChannelProvider();
}
