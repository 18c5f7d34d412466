using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gardalor;

/// <summary>
/// Базовый класс чтения архива
/// </summary>
public abstract class ArchiveReaderBase : IDisposable, IConnectionHandle
{
    #region Защищенные поля

    /// <summary>
    /// Заголовок с каналами архива
    /// </summary>
    protected readonly McmHeader Timeline = new McmHeader();

    /// <summary>
    /// Флаг логирования
    /// </summary>
    protected bool LoggingEnabled = false;

    /// <summary>
    /// Ожидающие записи по идентификаторам
    /// </summary>
    protected readonly Dictionary<Guid, List<IndexedRecord>> PendingFrames =
        new Dictionary<Guid, List<IndexedRecord>>();

    /// <summary>
    /// Подписки на кадры по идентификаторам
    /// </summary>
    protected readonly Dictionary<Guid, List<ChannelSubscription>> FrameSubscribers =
        new Dictionary<Guid, List<ChannelSubscription>>();

    /// <summary>
    /// Подписки на каналы по идентификаторам
    /// </summary>
    protected readonly Dictionary<Guid, List<ChannelSubscription>> ChannelSubscribers =
        new Dictionary<Guid, List<ChannelSubscription>>();

    #endregion

    #region Защищенные свойства

    /// <summary>
    /// Логгер
    /// </summary>
    protected IMcLogger Logger = LogHost.GetLogger2("Mcm");

    #endregion

    #region Кострукторы

    /// <summary>
    /// Конструктор базового класса
    /// </summary>
    protected ArchiveReaderBase()
    {
        
    }

    #endregion

    #region Открытые методы

    /// <summary>
    /// Длительность
    /// </summary>
    public TimeSpan GetDuration()
    {
        // The duration is the timeline's current time, so it grows as the timeline moves on.
        return Timeline.CurrentTime;
    }

    /// <summary>
    /// Список записей
    /// </summary>
    public ReadOnlyCollection<ArchiveEntry> GetEntries()
    {
        // Wraps the live channel list without copying, so later changes to the channels show
        // through this view.
        return new ReadOnlyCollection<ArchiveEntry>(Timeline.Channels);
    }

    /// <summary>
    /// Закрыть
    /// </summary>
    public abstract void Close();

    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    public abstract void Dispose();

    #endregion

    #region Защищенные методы

    /// <summary>
    /// Лог отладки
    /// </summary>
    /// <param name="msg">Сообщение</param>
    protected void LogIfEnabled(string msg)
    {
        // Messages are dropped unless a subclass turns LoggingEnabled on.
        if (LoggingEnabled)
        {
            Logger.LogInfo(msg);
        }
    }

    #endregion
} //class ArchiveReaderBase
