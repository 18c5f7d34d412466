/*
 * Asks the server for logs, with a folder count. Packet describes one chunk of bytes at an offset,
 * plus a flag for the last chunk. In Status the first three members take 0, 1 and 2, and Error is
 * fixed at 10.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class GetLogsRequest : MultipleObjectsRequest
	{
		[GardalorSerializable]
		[Serializable]
		public enum Status
		{
			Initial,
			Archiving,
			Finished,
			Error = 10
		}

		[GardalorSerializable]
		[Serializable]
		public class Packet
		{
			public long offset;
			public bool isLast;
			public byte[] bytes;

			public Packet(long offset, bool isLast, byte[] bytes)
			{
				this.offset = offset;
				this.isLast = isLast;
				this.bytes = bytes;
			}
		}

		[OptionalField]
		private int foldersCount;
		public int FoldersCount
		{
			get { return foldersCount; }
			set { foldersCount = value; }
		}

		public GetLogsRequest(ServerUrls serverUrls, AuthInfo authInfo, int foldersCount)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			this.foldersCount = foldersCount;
		}
	}
}
