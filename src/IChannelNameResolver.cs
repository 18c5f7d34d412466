/// <summary>
/// Resolves a channel id to its name and reports whether the channel can be accessed.
/// </summary>
public interface IChannelNameResolver {
	string GetChannelName(System.Guid channelId);

    bool CanAccessChannel(System.Guid channelId);
}
