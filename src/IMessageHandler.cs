/// <summary>
/// Handles channel mappings, server messages and heartbeat messages through three overloads.
/// </summary>
public interface IMessageHandler
{
    void HandleMessage(ChannelMapping mapping);

    void HandleMessage(IServerMessage message);

    void HandleMessage(IHeartbeatMessage message);
}
