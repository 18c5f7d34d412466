/// <summary>
/// A handler that says whether it can handle a ChannelEntry, processes it, and names its source.
/// </summary>
public interface IChannelHandler
{
    bool CanHandle(ChannelEntry entry);
    void Process(ChannelEntry entry);
    string SourceName { get; }
    string Description { get; }
}
