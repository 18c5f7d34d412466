/// <summary>
/// Disposable source for one channel that accepts settings and raises Disconnected.
/// </summary>
public interface IChannelSource : System.IDisposable {
    event System.Action Disconnected;

    System.Guid ChannelId { get; }

    bool ApplySettings(IChannelSettings settings);
}
