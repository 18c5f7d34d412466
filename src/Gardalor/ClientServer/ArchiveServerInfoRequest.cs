/*
 * Asks for archive server information for one archive channel type. The type has a public setter,
 * so it can be changed after construction, and the base channel id is always Guid.Empty.
 */
using System;
using Gardalor.Archiving;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class ArchiveServerInfoRequest : SingleObjectRequest
	{
		private ArchiveChannelType archiveChannelType;
		public ArchiveChannelType ArchiveChannelType
		{
			get { return archiveChannelType; }
			set { archiveChannelType = value; }
		}
		public ArchiveServerInfoRequest(ServerUrls serverUrls, ArchiveChannelType archiveChannelType, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			this.archiveChannelType = archiveChannelType;
		}
	}
}
