/*
 * Serializable snapshots of which remote clients are connected across servers. RemoteClientInfo
 * describes one desktop client with its grid mode, MonitorInfo, connection info and user rights.
 * ServerRemoteClientsInfo groups those clients with mobile and web connections under a server id,
 * and SystemRemoteClientsInfo holds that list for every server. GetAllDesktopClientsInfo flattens
 * the tree into one list, optionally for a single server, keeping one entry per monitor id.
 * SystemRemoteClientsInfoRequest builds a SingleObjectRequest from server URLs and auth info
 * alone, and GridCellParameters describes one grid cell's channel and archive playback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.RemoteClientControl
{
    [System.Serializable, GardalorSerializable]
    public class RemoteClientInfo
    {
        [OptionalField]
        private readonly Config.GridModes _activeGridMode;
        [OptionalField]
        private readonly MonitorInfo _monitorInfo;
        [OptionalField]
        private readonly RemoteConnectionInfo _remoteConnectionInfo;
        [OptionalField]
        private readonly RemoteClientUserRights _remoteClientUserRights;

        public Config.GridModes ActiveGridMode { get { return _activeGridMode; } }
        public MonitorInfo MonitorInfo { get { return _monitorInfo; } }
        public RemoteConnectionInfo RemoteConnectionInfo { get { return _remoteConnectionInfo; } }
        public RemoteClientUserRights RemoteClientUserRights { get { return _remoteClientUserRights; } }

        public RemoteClientInfo(Config.GridModes activeGridMode, MonitorInfo monitorInfo, RemoteConnectionInfo remoteConnectionInfo, RemoteClientUserRights remoteClientUserRights)
        {
            // Monitor and connection info are required because GetAllDesktopClientsInfo reads
            // RemoteConnectionInfo.MonitorId from every client; user rights may be null.
            if (monitorInfo == null)
            {
                throw new ArgumentNullException("monitorInfo");
            }
            if (remoteConnectionInfo == null)
            {
                throw new ArgumentNullException("remoteConnectionInfo");
            }

            _activeGridMode = activeGridMode;
            _monitorInfo = monitorInfo;
            _remoteConnectionInfo = remoteConnectionInfo;
            _remoteClientUserRights = remoteClientUserRights;
        }
    }

    [System.Serializable, GardalorSerializable]
    public class ServerRemoteClientsInfo
    {
        [OptionalField]
        private readonly List<RemoteClientInfo> _connectedToServerRemoteClients;

        [OptionalField]
        private readonly List<RemoteConnectionInfo> _mobileAndWebClients;
        [OptionalField]
        private readonly Guid _serverId;
        public Guid ServerId
        {
            get { return _serverId; }
        }
        
        public List<RemoteClientInfo> ConnectedToServerRemoteClients
        {
            get
            {
                return _connectedToServerRemoteClients;
            }
        }
        public List<RemoteConnectionInfo> MobileAndWebClients
        {
            get { return _mobileAndWebClients; }
        }

        public ServerRemoteClientsInfo(Guid serverId, List<RemoteClientInfo> connectedToServerRemoteClients,
            List<RemoteConnectionInfo> mobileAndWebClients)
        {
            _serverId = serverId;
            // The lists are stored as passed, not copied, so later changes the caller makes to
            // them show through here.
            _connectedToServerRemoteClients = connectedToServerRemoteClients;
            _mobileAndWebClients = mobileAndWebClients;
        }
    }

    [System.Serializable, GardalorSerializable]
    public class SystemRemoteClientsInfo
    {
        [OptionalField]
        private readonly List<ServerRemoteClientsInfo> _allServersRemoteClients;

        public List<ServerRemoteClientsInfo> AllServersRemoteClients
        {
            get { return _allServersRemoteClients; }
        }

        public SystemRemoteClientsInfo(List<ServerRemoteClientsInfo> allServersRemoteClients)
        {
            // A null list is rejected because GetAllDesktopClientsInfo calls ForEach on it
            // directly.
            if (allServersRemoteClients == null)
            {
                throw new ArgumentNullException("allServersRemoteClients");
            }
            _allServersRemoteClients = allServersRemoteClients;
        }

        /// <summary>
        /// Walks servers in list order and, within each, clients in list order, adding a client
        /// only when no earlier added one has the same RemoteConnectionInfo.MonitorId, so the first
        /// occurrence wins. Example: server S1 lists monitor M1 and server S2 lists M1 and M2; with
        /// no filter the result is S1's M1 then S2's M2, and with S2 as the filter it is S2's M1
        /// and M2.
        /// </summary>
        public List<RemoteClientInfo> GetAllDesktopClientsInfo(Guid? serverIdFilter = null)
        {
            var result = new List<RemoteClientInfo>();
            AllServersRemoteClients.ForEach(a =>
                                                {
                                                    // This return only ends the lambda for the current
                                                    // server, acting like continue inside ForEach.
                                                    if (serverIdFilter != null && (Guid)serverIdFilter != a.ServerId)
                                                    {
                                                        return;
                                                    }
                                                    a.ConnectedToServerRemoteClients.ForEach(b =>
                                                    {
                                                        // Find scans the whole result built so far, so each
                                                        // check grows linearly with the number of clients
                                                        // already added.
                                                        if (result.Find(f => f.RemoteConnectionInfo.MonitorId == b.RemoteConnectionInfo.MonitorId) == null)
                                                            result.Add(b);
                                                    });
                                                });
            return result;
        }
    }

    [System.Serializable, GardalorSerializable]
    public class SystemRemoteClientsInfoRequest : SingleObjectRequest
    {
        /// <summary>
        /// Passes Guid.Empty as the base Guid argument; only the server URLs and auth info vary.
        /// </summary>
        public SystemRemoteClientsInfoRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }

    [System.Serializable, GardalorSerializable]
    public class GridCellParameters
    {
        [OptionalField]
        private readonly Guid _channelId;

        [OptionalField]
        private readonly int _cellIndex;

        [OptionalField]
        private readonly bool _isArchive;

        /// <summary>
        /// Nullable; the constructor stores whatever is passed, whatever _isArchive is.
        /// </summary>
        [OptionalField]
        private readonly DateTime? _archiveStartTime;

        [OptionalField]
        private readonly double _archivePlaySpeed;

        public Guid ChannelId { 
            get { return _channelId; } 
            set {} }
        public int CellIndex { 
            get { return _cellIndex; }
            set { } }
        public bool IsArchive { 
            get { return _isArchive; }
            set { } }
        public DateTime? ArchiveStartTime { 
            get { return _archiveStartTime; }
            set { } }
        public double ArchivePlaySpeed { 
            get { return _archivePlaySpeed; } 
            set {} }

        /// <summary>
        /// The parameter order puts the cell index before the channel id, unlike the field order.
        /// </summary>
        public GridCellParameters(int cellIndex, Guid channelId, bool isArchive, DateTime? archiveStartTime, double archivePlaySpeed)
        {
            _channelId = channelId;
            _cellIndex = cellIndex;
            _isArchive = isArchive;
            _archiveStartTime = archiveStartTime;
            _archivePlaySpeed = archivePlaySpeed;
        }

        /// <summary>
        /// Being private, this constructor cannot be called from outside the class, so other code
        /// must supply all five values.
        /// </summary>
        private GridCellParameters()
        {
        }
    }
}
