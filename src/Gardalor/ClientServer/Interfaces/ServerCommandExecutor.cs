using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer.Interfaces
{
    /// <summary>
    /// Carries out the commands of type T on its channel and hands every other command on to the
    /// next executor of the chain (none: the command is dropped).
    /// </summary>
    public abstract class ServerCommandExecutor<T> : IServerCommandExecutor where T : ChannelCommand
    {
        private readonly IServerCommandExecutor _nextExecutor;

        protected ServerCommandExecutor(IServerCommandExecutor nextExecutor, RealTimeCameraChannel rtChannel)
        {
            _nextExecutor = nextExecutor;
            RtChannel = rtChannel;
        }

        protected RealTimeCameraChannel RtChannel { get; private set; }

        public void Execute(ChannelCommand command)
        {
            var own = command as T;
            if (own != null)
                ExecuteInternal(own);
            else if (_nextExecutor != null)
                _nextExecutor.Execute(command);
        }

        protected abstract void ExecuteInternal(T command);
    }
}
