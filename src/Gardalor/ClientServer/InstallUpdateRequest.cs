/*
 * Carries one chunk of an update file: its bytes, the offset where they start, and flags for the
 * first and last chunk. The constructor takes only URLs and credentials, so the chunk fields must
 * be set through the properties. Otherwise the offset stays 0, there are no bytes and both flags
 * are false.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class InstallUpdateRequest : MultipleObjectsRequest
	{
		[Serializable]
		[GardalorSerializable]
		public enum UpdateType
		{
			Server,
			Client
		}

		[OptionalField]
		private long bytesOffset = 0;

		[OptionalField]
		private bool isFirstPacket = false;

		[OptionalField]
		private bool isLastPacket = false;

		[OptionalField]
		private byte[] bytes = null;

		public long BytesOffset
		{
			get { return bytesOffset; }
			set { bytesOffset = value; }
		}

		public bool IsFirstPacket
		{
			get { return isFirstPacket; }
			set { isFirstPacket = value; }
		}

		public bool IsLastPacket
		{
			get { return isLastPacket; }
			set { isLastPacket = value; }
		}

		public byte[] Bytes
		{
			get { return bytes; }
			set { bytes = value; }
		}

		public InstallUpdateRequest(ServerUrls serverUrls, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		}
	}
}
