/*
 * Accepts a bundle of channels together with their credentials.
 */
using Gardalor.ClientServer;

public interface IChannelsReceiver
{
    void Receive(ChannelsAndCredentials channelsAndCredentials);
}
