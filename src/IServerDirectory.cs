using Gardalor.ClientServer;

        public interface IServerDirectory {

            /// <summary>
            /// Looks up a server by address string and returns extended details, whereas
            /// GetLocalServerInfo returns only the basic form.
            /// </summary>
            ServerInfoEx FindServerDetails(string address);

            ServerInfo GetLocalServerInfo();
        }
