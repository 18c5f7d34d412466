/*
 * Asks for part of one archived frame, found by id and time on a channel, with isLoadFace and
 * isLoadIndexes flags. The fields are public and writable. After deserialization an Unknown
 * archive type is replaced with New.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class GetFramePartByIdRequest : MultipleObjectsRequest
	{
		public Guid id;
		/// <summary>
		/// The initializer gives DateTime.MinValue, but the constructor always overwrites it.
		/// </summary>
		public DateTime time = new DateTime();
		public bool isLoadFace;
		public bool isLoadIndexes;
		public Gardalor.NewArchive.ArchiveTypes archiveType;

		public GetFramePartByIdRequest(ServerUrls serverUrls,
			Guid channelId, Guid id, DateTime time,
			bool isLoadFace, bool isLoadIndexes, AuthInfo authInfo, Gardalor.NewArchive.ArchiveTypes archiveType)
			: base(serverUrls, channelId, authInfo)
		{
			this.id = id;
			this.time = time;
			this.isLoadFace = isLoadFace;
			this.isLoadIndexes = isLoadIndexes;
			this.archiveType = archiveType;
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			if (archiveType == Gardalor.NewArchive.ArchiveTypes.Unknown)
			{
				// для совместимости должны работать старые клиенты без поля archiveType
				archiveType = Gardalor.NewArchive.ArchiveTypes.New;
			}
		}
	}
}
