using System;
using Gardalor;

namespace Gardalor.Config
{
    /// <summary>
    /// The addresses a server is reached at: its own address and ports, and the external ones a
    /// client outside its network uses.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerNetworkInfo
    {
        private string _ip = string.Empty;
        private int _port;
        private int _sslPort;
        private string _externalIp = string.Empty;
        private int _externalPort;
        private int _externalSslPort;

        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public int SslPort
        {
            get { return _sslPort; }
            set { _sslPort = value; }
        }

        public string ExternalIp
        {
            get { return _externalIp; }
            set { _externalIp = value; }
        }

        public int ExternalPort
        {
            get { return _externalPort; }
            set { _externalPort = value; }
        }

        public int ExternalSslPort
        {
            get { return _externalSslPort; }
            set { _externalSslPort = value; }
        }
    }
}
