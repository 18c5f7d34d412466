using Gardalor.ClientServer;

        public interface IServerClient {
            TResponse SendRequest<TResponse>(ServerRequest request);

            void SendCommand(CommandRequest command);
        }
