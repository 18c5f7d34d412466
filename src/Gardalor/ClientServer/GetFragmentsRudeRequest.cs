/*
 * Asks for a list of archive fragments for one channel, archive type and media type at a UTC query
 * time. All fields are readonly and set once in the constructor. Unlike the frame and search
 * requests, no deserialization hook maps an Unknown archive type here, so the value is used
 * exactly as received.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class GetFragmentsRudeRequest : MultipleObjectsRequest
	{
		[OptionalField]
		private readonly DateTime _queryTimeUtc;

		[OptionalField]
		private readonly Gardalor.NewArchive.ArchiveTypes _archiveType;

		[OptionalField]
		private readonly Gardalor.NewArchive.MediaTypes _mediaType;

		public DateTime QueryTimeUtc
		{
			get { return _queryTimeUtc; }
		}

		public Gardalor.NewArchive.ArchiveTypes ArchiveType
		{
			get { return _archiveType; }
		}

		public Gardalor.NewArchive.MediaTypes MediaType
		{
			get { return _mediaType; }
		}

		public GetFragmentsRudeRequest(ServerUrls serverUrls, Guid channelId,
			Gardalor.NewArchive.ArchiveTypes archiveType, Gardalor.NewArchive.MediaTypes mediaType,
			DateTime queryTimeUtc, AuthInfo authInfo)
			: base(serverUrls, channelId, authInfo)
		{
			_mediaType = mediaType;
			_archiveType = archiveType;
			_queryTimeUtc = queryTimeUtc;
		}
	}
}
