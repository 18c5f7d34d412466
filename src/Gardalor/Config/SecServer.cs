using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Network;

namespace Gardalor.Config
{
    /// <summary>
    /// A server of the system as the configuration holds it: its name, addresses, licence
    /// parameters, time zone and replication settings.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SecServer
    {
        private Guid _id = Guid.NewGuid();
        private string _name;
        private ServerNetworkInfo _serverNetworkInfo = new ServerNetworkInfo();
        private LicParams _licParams = new LicParams();
        private PlatformInformation _platformInformation;
        private string _timeZoneId;
        private bool _isReplicationServer;
        private ReplicationSheduler _replicationSheduler;
        private bool _useFastReservation;

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ServerNetworkInfo ServerNetworkInfo
        {
            get { return _serverNetworkInfo; }
            set { _serverNetworkInfo = value; }
        }

        public string Ip
        {
            get { return _serverNetworkInfo.Ip; }
        }

        public int Port
        {
            get { return _serverNetworkInfo.Port; }
        }

        public int SslPort
        {
            get { return _serverNetworkInfo.SslPort; }
        }

        public LicParams LicParams
        {
            get { return _licParams; }
            set { _licParams = value; }
        }

        public PlatformInformation PlatformInformation
        {
            get { return _platformInformation; }
            set { _platformInformation = value; }
        }

        /// <summary>
        /// The server's time zone; null or blank means the local one.
        /// </summary>
        public string TimeZoneId
        {
            get { return _timeZoneId; }
            set { _timeZoneId = value; }
        }

        public bool IsReplicationServer
        {
            get { return _isReplicationServer; }
            set { _isReplicationServer = value; }
        }

        public ReplicationSheduler ReplicationSheduler
        {
            get { return _replicationSheduler; }
            set { _replicationSheduler = value; }
        }

        public bool UseFastReservation
        {
            get { return _useFastReservation; }
            set { _useFastReservation = value; }
        }

        /// <summary>
        /// The server's local and external urls for the given protocol: http takes the plain
        /// ports, https the SSL ones.
        /// </summary>
        public ServerUrls GetServerUrls(NetworkProtocol protocol)
        {
            ServerNetworkInfo info = _serverNetworkInfo;
            return new ServerUrls(info.Ip, info.Port, info.SslPort, info.ExternalIp, info.ExternalPort, info.ExternalSslPort, protocol);
        }
    }
}
