    /*
     * Holds a client's host, port, credentials and instance identifier. ServerUrl builds the
     * address from Host and Port through FrameKind.BuildUrl, and Duplicate produces a copy that
     * keeps the same InstanceId.
     */
    using System;
    using Gardalor;

    public class ConnectionSettings
    {
        public string Host;

        private AuthInfo _authInfo;
        public AuthInfo AuthInfo
        {
            get { return _authInfo; }
            private set { _authInfo = value; }
        }

        /// <summary>
        /// Each read builds a new instance, so changing one Default never affects another.
        /// </summary>
        public static ConnectionSettings Default
        {
            get
            {
                return new ConnectionSettings();
            }
        }

        public int Port = 8080;
        /// <summary>
        /// Each new instance gets a fresh Guid, but Duplicate then overwrites it with the source's
        /// value.
        /// </summary>
        public Guid InstanceId = Guid.NewGuid();

        public ConnectionSettings()
        {
            AuthInfo = new AuthInfo();
        }

        public ConnectionSettings(string host, int port, string userName, string password, UserType userType = UserType.Internal)
        {
            Host = host;
            Port = port;
            AuthInfo = new AuthInfo { UserName = userName, Password = password, UserType = userType };
        }

        public string ServerUrl
        {
            get
            {
                return FrameKind.BuildUrl(Host, Port);
            }
        }

        /// <summary>
        /// The copy takes its AuthInfo from AuthInfo.Clone() and keeps this InstanceId, so both
        /// objects report the same identifier.
        /// </summary>
        public ConnectionSettings Duplicate()
        {
            return new ConnectionSettings
            {
                Port = Port,
                Host = Host,
                AuthInfo = AuthInfo.Clone(),
                InstanceId = InstanceId,
            };
        }
        
        public bool IsLocalOnly
        {
            get { return false; }
        }
    }
