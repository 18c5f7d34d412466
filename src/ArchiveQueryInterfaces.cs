using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Сервис запросов к архиву.
/// </summary>
public interface IArchiveQueryService : IStatusSnapshot
{
	/// <summary>
	/// Загрузчик кадров архива.
	/// </summary>
	IArchiveFrameLoader Catalog { get; }

	/// <summary>
	/// Возвращает сведения о хранилище архива.
	/// </summary>
	ArchiveCatalog GetStorageInfo();

	/// <summary>
	/// Проверяет наличие архива канала на указанное время.
	/// </summary>
	bool IsArchiveAvailable( Guid channelId, DateTime time );

	/// <summary>
	/// Создает читатель медиаданных архива.
	/// </summary>
	IMediaReader<ArchiveIdentity> CreateMediaReader( ArchiveIdentity identity );

	/// <summary>
	/// Определяет расположение записи архива.
	/// </summary>
	ArchiveRecordLocation LocateRecord( ArchiveChannelKey channelKey, ArchiveIdentity identity );

	/// <summary>
	/// Ищет фрагменты кадров для интерактивного поиска.
	/// </summary>
	int FindInteractiveFrameParts( List<Guid> channels, InteractiveSearchParams searchParams, ArchiveTypes archiveTypes, out List<FramePartLink> frameParts );

	/// <summary>
	/// Ищет ссылки на кадры для интерактивного поиска.
	/// </summary>
	int FindInteractiveFrameLinks( List<Guid> channels, InteractiveSearchParams searchParams, ArchiveTypes archiveTypes, out List<FramePartLink> frameLinks );

	/// <summary>
	/// Ищет ближайший фрагмент кадра.
	/// </summary>
	int FindNearestFramePart( Guid channelId, Guid objectId, DateTime time, bool forward, bool exact, ArchiveTypes archiveTypes, out FramePartLink framePart );

	/// <summary>
	/// Возвращает время последней записи в архив.
	/// </summary>
	DateTime? GetLastArchiveTime();

	/// <summary>
	/// Depth of the archive as a 64-bit count; the unit is set by the implementation, so callers
	/// should not assume seconds or bytes.
	/// </summary>
	long GetArchiveDepth();

	/// <summary>
	/// Получает сведения о сервере архива.
	/// </summary>
	bool TryGetServerInfo( bool refresh, ArchiveChannelType channelType, out ArchiveServerInfo serverInfo );

	/// <summary>
	/// Возвращает занятое место.
	/// </summary>
	long GetUsedSpace();

	/// <summary>
	/// Возвращает общий объем.
	/// </summary>
	long GetTotalSpace();

	/// <summary>
	/// Free space, reported in the same units as GetUsedSpace and GetTotalSpace so the three can be
	/// compared directly.
	/// </summary>
	long GetFreeSpace();

	/// <summary>
	/// Returns a result code and fills the out list with events that carry their initiator; the
	/// list is meaningful only when the code reports success.
	/// </summary>
	int FindUnifiedLogEvents( FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events );

	/// <summary>
	/// Same contract as FindUnifiedLogEvents: a result code plus an out list of special events
	/// chosen by the options.
	/// </summary>
	int FindSpecialEvents( FindSpecialEventsOptions options, out List<IArchiveEvent> events );

	/// <summary>
	/// Включена ли запись.
	/// </summary>
	bool? IsRecordingEnabled { get; }

	/// <summary>
	/// Включен ли звук.
	/// </summary>
	bool? IsSoundEnabled { get; }

	/// <summary>
	/// Null means the setting is unknown, the same convention as IsRecordingEnabled and
	/// IsSoundEnabled.
	/// </summary>
	bool? IsMetadataEnabled { get; }

	/// <summary>
	/// Возвращает тип архива.
	/// </summary>
	ArchiveTypes GetArchiveType();

	/// <summary>
	/// Default settings for queries, exposed through the ArchiveWriteStatistics type.
	/// </summary>
	ArchiveWriteStatistics DefaultQuerySettings { get; }
}

/// <summary>
/// Ограничения архива.
/// </summary>
public static class ArchiveLimits
{
	/// <summary>
	/// Максимальное количество одновременных потоков.
	/// </summary>
	public const int MaxConcurrentStreams = 12;
}

/// <summary>
/// Сервис чтения архива.
/// </summary>
public interface IArchiveReaderService
{
	/// <summary>
	/// Exclusive asks for a reader that is not shared with other callers; the caller owns the
	/// returned reader.
	/// </summary>
	IMediaReader<ArchiveIdentity> OpenMediaReader( ArchiveIdentity identity, bool exclusive );

	/// <summary>
	/// Returns the same ArchiveCatalog type as IArchiveQueryService.GetStorageInfo.
	/// </summary>
	ArchiveCatalog GetArchiveInfo();
}
