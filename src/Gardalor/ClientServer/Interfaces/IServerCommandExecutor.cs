using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer.Interfaces
{
    /// <summary>
    /// A link of the chain that carries out a channel's commands on the server.
    /// </summary>
    public interface IServerCommandExecutor
    {
        void Execute(ChannelCommand command);
    }
}
