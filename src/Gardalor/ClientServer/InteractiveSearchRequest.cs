/*
 * Starts an interactive archive search with the given parameters and archive type. The base
 * channel id is always Guid.Empty.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.Archiving.InteractiveSearch;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class InteractiveSearchRequest : MultipleObjectsRequest
	{
		private readonly InteractiveSearchParams _searchParams;

		[OptionalField]
		private Gardalor.NewArchive.ArchiveTypes _archiveType;

		public Gardalor.NewArchive.ArchiveTypes ArchiveType
		{
			get { return _archiveType; }
		}

		public InteractiveSearchParams SearchParams
		{
			get { return _searchParams; }
		}

		public InteractiveSearchRequest(ServerUrls serverUrls,
			InteractiveSearchParams searchParams, AuthInfo authInfo, Gardalor.NewArchive.ArchiveTypes archiveType)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			_searchParams = searchParams;
			_archiveType = archiveType;
		}

		/// <summary>
		/// Runs after deserialization and maps Unknown to New, so a received request never reports
		/// Unknown. A request built locally with Unknown keeps that value, because the constructor
		/// does no such mapping.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			if (_archiveType == Gardalor.NewArchive.ArchiveTypes.Unknown)
			{
				// для совместимости должны работать старые клиенты без поля archiveType
				_archiveType = Gardalor.NewArchive.ArchiveTypes.New;
			}
		}
	}
}
