/*
 * Serializable command that pushes one server's archive information. It stores the data in
 * readonly fields and exposes it through get-only properties.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.Archiving;
using Gardalor.ClientServer;

namespace Gardalor.ConfigProviding.Requests.Server.ArchiveInfo
{
    [Serializable]
    [GardalorSerializable]
    public class PushArchiveInfoCommand : CommandRequest
    {
        /// <summary>
        /// Readonly does not stop deserialization from setting these fields. With OptionalField,
        /// data that lacks them yields Guid.Empty and null.
        /// </summary>
        [OptionalField]
        private readonly Guid _serverId;

        [OptionalField]
        private readonly ArchiveServerInfo _archiveServerInfo;

        public Guid ServerId
        {
            get { return _serverId; }
        }

        public ArchiveServerInfo ArchiveServerInfo
        {
            get { return _archiveServerInfo; }
        }

        public PushArchiveInfoCommand(Guid serverId, ArchiveServerInfo archiveServerInfo, ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            _serverId = serverId;
            _archiveServerInfo = archiveServerInfo;
        }
    }
}
