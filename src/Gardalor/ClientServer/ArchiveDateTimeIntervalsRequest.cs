/*
 * Describes a query for archive time intervals over a list of channels, a time range and an
 * archive type. Every value is fixed in the constructor and exposed read-only. The base gets
 * Guid.Empty as channel id, so the channels travel only in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gardalor.Archiving;
using Gardalor.NewArchive;

namespace Gardalor.ClientServer
{
	#region ArchiveDateTimeIntervalsRequest (Запрос интервалов периодов)

	[GardalorSerializable]
	[Serializable]
	public class ArchiveDateTimeIntervalsRequest : MultipleObjectsRequest
	{
		private readonly List<Guid> _channelsIds;
		private readonly DateTime _fromTime;
		private readonly DateTime _toTime;
		private readonly ArchiveTypes _archiveTypes;

		/// <summary>
		/// Если не задано, то - по всем каналам
		/// </summary>
		public ReadOnlyCollection<Guid> ChannelIds
		{
			// A null list yields an empty collection rather than null. Otherwise the wrapper views
			// the caller's list without copying it, so later changes to that list show through.
			get { return new ReadOnlyCollection<Guid>(_channelsIds ?? new List<Guid>()); }
		}

		/// <summary>
		/// Начало временного диапазона
		/// </summary>
		public DateTime FromTime
		{
			get { return _fromTime; }
		}

		/// <summary>
		/// Конец временного диапазона
		/// </summary>
		public DateTime ToTime
		{
			get { return _toTime; }
		}

		public ArchiveTypes ArchiveType { get { return _archiveTypes; } }

		public ArchiveDateTimeIntervalsRequest(ServerUrls serverUrls,
			List<Guid> channelsIds, DateTime fromTime, DateTime toTime, ArchiveTypes archiveTypes, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			_channelsIds = channelsIds;
			_fromTime = fromTime;
			_toTime = toTime;
			_archiveTypes = archiveTypes;
		}
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
		}
	}
	#endregion
}
