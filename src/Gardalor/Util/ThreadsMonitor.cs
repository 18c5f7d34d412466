using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Gardalor.Util
{
/// <summary>
/// Класс для мониторинга выполнения фоновых задач
/// </summary>
public class ThreadsMonitor
{
    /// <summary>
    /// Класс который содержит информацию о запущенном потоке
    /// </summary>
    private class ThreadInfo
    {
        /// <summary>
        /// Id потока
        /// </summary>
        public readonly int ThreadId;
        /// <summary>
        /// Время запуска потока
        /// </summary>
        public readonly DateTime StartTimeUtc;
        /// <summary>
        /// Время последнего обновления информации о потоке
        /// </summary>
        private DateTime _lastUpdatedTimeUtc;
        /// <summary>
        /// Информация о статусе выполнения потока
        /// </summary>
        private string _statusInfo;

        /// <summary>
        /// Время последнего обновления информации о потоке
        /// </summary>
        public DateTime LastUpdatedTimeUtc
        {
            get
            {
                return _lastUpdatedTimeUtc;
            }
        }

        /// <summary>
        /// Информация о статусе выполнения потока
        /// </summary>
        public string StatusInfo
        {
            get
            {
                return _statusInfo;
            }
        }

        /// <summary>
        /// Конструктор класса ThreadInfo
        /// </summary>
        /// <param name="threadId">Id потока</param>
        public ThreadInfo( int threadId )
        {
            ThreadId = threadId;
            StartTimeUtc = DateTime.UtcNow;
            // An entry never updated shows the same start and last-update time.
            _lastUpdatedTimeUtc = StartTimeUtc;
        }

        /// <summary>
        /// Метод обновления информации о статусе
        /// </summary>
        /// <param name="statusInfo">Новое информация о статусе</param>
        public void UpdateSatus( string statusInfo )
        {
            // This is called only from ThreadsMonitor, under its lock, so these two fields change
            // together.
            _lastUpdatedTimeUtc = DateTime.UtcNow;
            _statusInfo = statusInfo;
        }
    }

    /// <summary>
    /// Имя для мониторинга
    /// </summary>
    private readonly string _name;
    /// <summary>
    /// Количество созданных потоков за время запуска программы
    /// </summary>
    private long _totalCreatedThreads;
    /// <summary>
    /// Список запущенных потоков
    /// </summary>
    private readonly List<ThreadInfo> _threadInfoList = new List<ThreadInfo>();

    /// <summary>
    /// Локер для запирания операции с добавлением, удалением и печатью статистики
    /// </summary>
    private readonly object _objLocker = new object();

    public ThreadsMonitor( string name )
    {
        _name = name;
    }

    /// <summary>
    /// Метод добавления потока в статистику
    /// </summary>
    public int CreateThreadToStatisticsAndReturnThreadsId()
    {
        // Any failure is logged and the caller gets 0 instead of an id.
        try
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            lock ( _objLocker )
            {
                // Above 100000 entries the whole list is dropped, including still-running threads.
                // Later updates for those threads are ignored, and the counter is not reset.
                if ( _threadInfoList.Count > 100000 )
                    _threadInfoList.Clear();

                // Entries are keyed by managed thread id. A repeated call from the same thread, or
                // from a reused id, returns the existing entry without resetting its start time or
                // counting it again.
                var findedThreadInfo = _threadInfoList.Find( tInfo => tInfo.ThreadId == threadId );
                if ( findedThreadInfo == null )
                {
                    findedThreadInfo = new ThreadInfo( threadId );
                    _threadInfoList.Add( findedThreadInfo );
                    // The counter grows only when a new entry is added.
                    _totalCreatedThreads++;
                    return threadId;
                }

                return findedThreadInfo.ThreadId;
            }
        }
        catch ( Exception ex )
        {
            global::LogHost.LogException( ex, "fdkgfkfdg4kgdflgfd" );
        }

        return 0;
    }

    /// <summary>
    /// Метод обновления информации о потоке по Id
    /// </summary>
    public void UpdateStatusOfThreadById( string statusInfo, int threadId )
    {
        try
        {
            lock ( _objLocker )
            {
                // Unknown ids, including entries dropped by the size cap, are ignored silently.
                var findedThreadInfo = _threadInfoList.Find( tInfo => tInfo.ThreadId == threadId );
                if ( findedThreadInfo != null )
                    findedThreadInfo.UpdateSatus( statusInfo );
            }
        }
        catch ( Exception ex )
        {
            global::LogHost.LogException( ex, "fdkgf3kfdgkgdflgfd" );
        }
    }

    /// <summary>
    /// Метод удаления статистики потока по Id
    /// </summary>
    public void DeleteThreadFromStatisticsById( int threadId )
    {
        try
        {
            lock ( _objLocker )
            {
                var findedThreadInfo = _threadInfoList.Find( tInfo => tInfo.ThreadId == threadId );
                if ( findedThreadInfo != null )
                {
                    _threadInfoList.Remove( findedThreadInfo );
                    // Removal decrements the counter. Together with the increment on add, it
                    // tracks currently registered entries, not a lifetime total.
                    _totalCreatedThreads--;
                }
            }
        }
        catch ( Exception ex )
        {
            global::LogHost.LogException( ex, "fdkgfkfdgk2gdflgfd" );
        }
    }

    /// <summary>
    /// Метод получения отладочной информации
    /// </summary>
    public string GetDebugString()
    {
        try
        {
            lock ( _objLocker )
            {
                // The stored list itself is sorted by ascending age, so the most recently started
                // threads come first.
                _threadInfoList.Sort( ( info, threadInfo ) => ( DateTime.UtcNow - info.StartTimeUtc ).TotalMinutes.CompareTo( ( DateTime.UtcNow - threadInfo.StartTimeUtc ).TotalMinutes ) );
                var result = new StringBuilder( "Monitoring Thread = " + _name );
                result.AppendLine( "; Total Created Threads = " + _totalCreatedThreads );
                // The tab-separated headers line up with the format string below.
                result.AppendLine( "LiveMins \tStatusInfo \tStartTime \t\t\tLastUpdatedTime \tThreadId" );
                foreach ( var ti in _threadInfoList )
                    result.AppendLine( string.Format( "{0:F3} \t\t{1} \t{2} \t{3} \t{4}"
                        , ( DateTime.UtcNow - ti.StartTimeUtc ).TotalMinutes
                        , ti.StatusInfo
                        , ti.StartTimeUtc.ToLocalTime().ToString( "yyyy-MM-dd HH:mm:ss:fff" )
                        , ti.LastUpdatedTimeUtc.ToLocalTime().ToString( "yyyy-MM-dd HH:mm:ss:fff" )
                        , ti.ThreadId ) );
                return result.ToString();
            }
        }
        catch ( Exception ex )
        {
            // Failures give an empty string so debug output never throws to the caller.
            global::LogHost.LogException( ex, "fdgfgdf3654dkgfkfdgkgdflgfd" );
            return string.Empty;
        }
    }
}
}
