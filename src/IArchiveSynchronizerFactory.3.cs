using System;
using Gardalor.Config;
using Gardalor.NewArchive;

/// <summary>
/// Фабрика создания объектов работы с архивами видеокамер
/// </summary>
public interface IArchiveSynchronizerFactory
{
    /// <summary>
    /// Создание объекта работы с архивом видеокамеры с параметрами по умолчанию
    /// </summary>
    IArchiveSynchronizer CreateArchiveSynchronizer(Guid channelId, IAsyncFrameWriter frameWriter);

    /// <summary>
    /// Создание объекта работы с архивом видеокамеры
    /// </summary>
    /// <param name="chanelId">Идентификатор видеокамеры</param>
    /// <param name="archiveFramesWriterStream">Поток записи кадров</param>
    /// <param name="archiveType">Вид архива</param>
    /// <param name="replicationSheduler">Планировщик репликации архива</param>
    /// <returns>Объект работы с архивом видеокамеры</returns>
    IArchiveSynchronizer CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IAsyncFrameWriter archiveFramesWriterStream, ArchiveTypes archiveType, ReplicationSheduler replicationSheduler);
}
