/// <summary>
/// Contract with one check: whether a given ChannelEntry can be authorized.
/// </summary>
public interface IAuthorizer
{
    bool TryAuthorize(ChannelEntry credentials);
}
