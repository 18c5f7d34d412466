using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.SelfDiagnostics.Handler;
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.Util;

/// <summary>
/// Базовый класс для всех сервисов
/// </summary>
public abstract class IssueHandlerBase : IService, IDisposable, IDiagnosticsHub
{
    /// <summary>
    /// Период времени в мс за который будет раскидано событие по всем подписчикам
    /// </summary>
    private const int EventDistributionPeriodMs = 1000;
    
    /// <summary>
    /// Список известных ошибок
    /// </summary>
    private readonly List<DiagnosticIssue>
        _issues =
            new List<DiagnosticIssue>();
    
    /// <summary>
    /// Установщики оповещений
    /// </summary>
    private readonly
        ConcurrentDictionary<Type, ISourceEvents>
        _sources =
            new ConcurrentDictionary<Type, ISourceEvents
            >();

    /// <summary>
    /// Установщики оповещений, основанных на ожидании
    /// </summary>
    private readonly
        ConcurrentDictionary<Type, IEventSourceScope>
        _scopes =
            new ConcurrentDictionary<Type, IEventSourceScope
            >();

    /// <summary>
    /// Очередь событий
    /// </summary>
    private readonly ConcurrentQueue<
        Tuple<EventStatusType, DiagnosticIssue>>
        _events =
            new ConcurrentQueue<
                Tuple<EventStatusType, DiagnosticIssue>>();

    /// <summary>
    /// Токен отмены
    /// </summary>
    private readonly CancellationTokenSource
        _cancellation =
            new CancellationTokenSource();

    /// <summary>
    /// Замок
    /// </summary>
    private readonly object _lock =
        new object();
    #region Self-diagnostics

    /// <summary>
    /// Событие о диагностированной проблеме
    /// </summary>
    public event IssueReportedHandler IssueDetected;

    /// <summary>
    /// Событие о закрытой проблеме
    /// </summary>
    public event IssueReportedHandler IssueResolved;

    /// <summary>
    /// Событие об удалённой проблеме
    /// </summary>
    public event IssueReportedHandler IssueRemoved;
    
    /// <summary>
    /// Получение списка известных проблем
    /// </summary>
    public IReadOnlyCollection<DiagnosticIssue> Issues
    {
        // Returns a copy taken under the lock, so callers can enumerate it while other threads
        // add, resolve or remove issues.
        get
        {
            // Закрытие замка
            lock (_lock)
            {
                // ToList copies the list before wrapping; wrapping _issues directly would expose a
                // live view that changes under the reader.
                return
                    new ReadOnlyCollection
                    <DiagnosticIssue
                    >(_issues.ToList());
            }
        }
    }

    /// <summary>
    /// Добавление новой проблемы в список известных проблем
    /// </summary>
    /// <param name="issue">Проблема</param>
    public void AddIssue(
        DiagnosticIssue issue)
    {
        // Попытка выполнения
        try
        {
            // Exceptions are logged and swallowed so that a faulty report never propagates back
            // into the source that raised it.
            AddIssueCore(issue);
        }
            // Перехват исключения
        catch (Exception ex)
        {
            // Логгирование
            ErrorLogger
                .GetLogger(
                    "SelfDiagnostics")
                .LogInfoException(ex,
                    "Ошибка добавлении проблемы");
        }
    }

    /// <summary>
    /// Закрытие проблемы
    /// </summary>
    /// <param name="issue">Проблема</param>
    public void ResolveIssue(
        DiagnosticIssue issue)
    {
        // Попытка выполнения
        try
        {
            // Same as AddIssue: failures are logged at info level and not rethrown to the caller
            // or the source event.
            ResolveIssueCore(issue);
        }
            // Перехват исключения
        catch (Exception ex)
        {
            // Логгирование
            ErrorLogger
                .GetLogger(
                    "SelfDiagnostics")
                .LogInfoException(ex,
                    "Ошибка при закрытии проблемы");
        }
    }
    
    /// <summary>
    /// Удаление материализованной проблемы
    /// </summary>
    /// <param name="code">Код проблемы</param>
    /// <param name="initiator">Инициатор</param>
    /// <param name="status">Статус</param>
    public virtual void ReportIssue(
        IssueCode code, string initiator, IssueStatus status)
    {
        // Попытка выполнения
        try
        {
            // Despite the method name, this removes the issue matching code, initiator and status;
            // nothing happens if no such issue exists.
            RemoveIssueCore(code, initiator, status);
        }
            // Перехват исключения
        catch (Exception ex)
        {
            // Логгирование
            ErrorLogger
                .GetLogger(
                    "SelfDiagnostics")
                .LogInfoException(ex,
                    "Ошибка при удалении проблемы");
        }
    }

    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    public virtual void Dispose()
    {
        // Остановка потока на раскидывание собитий
        _cancellation.Cancel();
        // Проход по всем оповещениям
        foreach (var source in _sources.Values)
        {
            // Отписываемся от событий 
            source.ConnectionChanged -=
                OnSourceIssueDetected;
            // Handlers are removed by the same method groups used at attach time; a different
            // delegate would leave the subscription in place.
            source.StatusChanged -= OnSourceIssueResolved;
        }

        // Проход по subscriber'ам
        foreach (var scope in _scopes.Values)
        {
            // Отписываемся от событий
            scope.ConnectionChanged -=
                OnSourceIssueDetected;
            // Scopes are disposed here as well as unsubscribed, while plain sources are only
            // unsubscribed.
            scope.StatusChanged -= OnSourceIssueResolved;
            // Остановка подписчика
            scope.Dispose();
        }
    }
    
    #endregion Self-diagnostics
    #region Self-diagnostics (private)

    /// <summary>
    /// Добавление проблемы (реализация)
    /// </summary>
    /// <param name="issue">Проблема</param>
    private void AddIssueCore(
        DiagnosticIssue issue)
    {
        // Закрытие замка
        lock (_lock)
        {
            // Если такая проблема материализована
            if (ContainsIssue(
                issue.Code,
                issue.Initiator,
                issue.Status))
            {
                // Игнорирование
                return;
            }
            // Добавление проблемы в список известных проблем
            _issues.Add(issue);
            // Enqueued inside the lock so the list and the queued event order stay consistent;
            // subscribers are only invoked later from the distributor thread, never under the
            // lock.
            _events.Enqueue(
                new
                    Tuple<EventStatusType,
                        DiagnosticIssue
                    >(EventStatusType.Detected, issue));
        }
    }

    /// <summary>
    /// Закрытие проблемы (реализация)
    /// </summary>
    /// <param name="issue">Проблема</param>
    private void ResolveIssueCore(
        DiagnosticIssue issue)
    {
        // Закрытие замка
        lock (_lock)
        {
            // Если проблема существует и не была закрыта
            if (ContainsIssue(
                issue.Code,
                issue.Initiator,
                IssueStatus.Actual) && !ContainsIssue(
                issue.Code,
                issue.Initiator,
                IssueStatus.Resolved))
            {
                // Получение известной проблемы
                var
                    known =
                        FindIssue(
                            issue.Code,
                            issue.Initiator,
                            IssueStatus.Actual);
                // Если дата  больше или равна проблеме
                if (known.DateTime >= issue.DateTime)
                {
                    // Прекращение выполнения
                    return;
                }
                // Установка статуса
                known.Status =
                    IssueStatus.Resolved;
                // Установка даты
                known.DateTime = issue.DateTime;
                // Добавление в очередь события по закрытию проблемы
                _events
                    .Enqueue(
                        new
                            Tuple<EventStatusType,
                                DiagnosticIssue
                            >(
                                EventStatusType.Resolved, issue));
            }
            else
            {
                // Если закрытая проблема уже известна
                if (TryUpdateResolvedIssue(issue))
                {
                    // Прекращение выполнения
                    return;
                }

                // Добавление проблемы в список известных проблем
                _issues
                    .Add(issue);
                // Добавление в очередь события по закрытию проблемы
                _events
                    .Enqueue(
                        new
                            Tuple<EventStatusType,
                                DiagnosticIssue
                            >(
                                EventStatusType.Resolved, issue));
            }
        }
    }

    /// <summary>
    /// Удаление проблемы (реализация)
    /// </summary>
    /// <param name="code">Код проблемы</param>
    /// <param name="initiator">Инициатор</param>
    /// <param name="status">Статус</param>
    private void RemoveIssueCore(
        IssueCode code, string initiator, IssueStatus status)
    {
        // Закрытие замка
        lock (_lock)
        {
            // Если проблема была не найдена
            if (!ContainsIssue(code, initiator, status))
            {
                // Окончание опреации
                return;
            }
            // Поиск проблемы
            var
                found =
                    FindIssue(code,
                        initiator, status);
            // Удаление проблемы из списка проблем
            _issues
                .Remove(found);
            // Добавление в очередь события об удалении проблемы
            _events
                .Enqueue(
                    new
                        Tuple<EventStatusType,
                            DiagnosticIssue
                        >(
                            EventStatusType.Removed,
                            found));
        }
    }

    /// <summary>
    /// Регистрация установщика оповещений
    /// </summary>
    /// <param name="source">Установщик оповещений</param>
    public void AttachEventSource<T>(T source)
        where T : ISourceEvents
    {
        // Если уже зарегистрировано
        if (_sources
            .ContainsKey(source.GetType()))
        {
            // Генерация исключения 
            throw new
                InvalidOperationException(
                    $@"{"notifier"} + {(object) typeof(T)} уже зарегистрирован");
        }

        // Сохранение подписчика
        _sources[
                source.GetType()]
            = source;
        // Подписка
        source.ConnectionChanged += OnSourceIssueDetected;
        // Подписка
        source.StatusChanged +=
            OnSourceIssueResolved;
    }

    /// <summary>
    /// Регистрация установщика оповещений, основанного на ожидании
    /// </summary>
    /// <param name="scope">Установщик оповещений</param>
    public void DetachEventSource<T>(T scope)
        where T : IEventSourceScope
    {
        // Если уже зарегистрировано
        if (_scopes
            .ContainsKey(scope.GetType()))
        {
            // Генерация исключения 
            throw new
                InvalidOperationException(
                    $@"{"notifier"} + {(object) typeof(T)} уже зарегистрирован");
        }

        // Сохранение подписчика
        _scopes[
                scope.GetType()]
            = scope;
        // Подписка
        scope.ConnectionChanged +=
            OnSourceIssueDetected;
        // Подписка
        scope.StatusChanged +=
            OnSourceIssueResolved;
    }

    /// <summary>
    /// Запуск потока на распространение событий
    /// </summary>
    public void StartEventDistributor()
    {
        // Runs DoRaiseEvents on a named below-normal thread; each call starts another loop, so it
        // is expected to be called once.
        ThreadWrapper.Run(DoRaiseEvents,
            "SelfDiagnostics Event Distributor Thread",
            ThreadPriority.BelowNormal);
    }

    /// <summary>
    /// Распространение событий (некоторые события жаждут ожидания выполненияБ
    /// </summary>
    internal void DispatchQueuedEvents()
    {
        // Декалриация
        Tuple<EventStatusType, DiagnosticIssue>
            item;
        // Пока есть события
        while (_events.TryDequeue(out item))
        {
            // Провека типа проблемы
            switch (item.Item1)
            {
                // Материализована
                case EventStatusType.Detected:
                    // Subscribers run on the distributor thread; an exception here stops the drain
                    // and the remaining items wait for the next cycle.
                    OnIssueDetected(
                        item.Item2);
                    // After Detected, the entry is logged with code, initiator, value and date.
                    break;
                // Закрыта
                case EventStatusType.Resolved:
                    // The queued issue is the incoming report, not the stored entry, so its Value
                    // and DateTime are those of the resolution.
                    OnIssueResolved(
                        item.Item2);
                    // Resolved entries are logged the same way as detected ones.
                    break;
                // Удалена
                case EventStatusType.Removed:
                    // For removal the stored entry itself is passed, carrying its last known
                    // status and date.
                    OnIssueRemoved(
                        item.Item2);
                    // Removal is not logged, unlike detection and resolution.
                    break;
                // Остальные
                default:
                    // Only reachable if a new EventStatusType value is queued without a matching
                    // case; the throw is caught and logged by DoRaiseEvents.
                    throw new
                        ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Распространение события материализации проблемы
    /// </summary>
    protected void
        OnIssueDetected(
            DiagnosticIssue issue)
    {
        // Вызов события
        IssueDetected?.Invoke(issue);
        // Логгирование
        ErrorLogger
            .GetLogger(
                "SelfDiagnostics")
            .LogInfo("Диагностирована проблема: " +
                     $@"Код: {issue.Code}, " +
                     $@"Инициатор: {issue.Initiator}, " +
                     $@"Значение: {issue.Value}, " +
                     $@"Дата: {issue.DateTime}");
    }

    /// <summary>
    /// Распространение события закрытия проблемы
    /// </summary>
    protected void
        OnIssueResolved(
            DiagnosticIssue issue)
    {
        // Вызов события
        IssueResolved?.Invoke(issue);
        // Логгирование
        ErrorLogger
            .GetLogger(
                "SelfDiagnostics")
            .LogInfo("Закрыта проблема: " +
                     $@"Код: {issue.Code}, " +
                     $@"Инициатор: {issue.Initiator}, " +
                     $@"Значение: {issue.Value}, " +
                     $@"Дата: {issue.DateTime}");
    }

    /// <summary>
    /// Распространение события удаления события
    /// </summary>
    protected void
        OnIssueRemoved(
            DiagnosticIssue issue)
    {
        // Вызов события
        IssueRemoved?.Invoke(issue);
    }

    /// <summary>
    /// Раскидывание события по всем подписчикам
    /// </summary>
    /// <param name="threadArgs">Аргументы потока</param>
    private void DoRaiseEvents(ThreadArgs threadArgs)
    {
        // Пока поток не отменен и процесс не закрылся
        while (threadArgs
                   .IsNotCanceled &&
               !_cancellation
                   .IsCancellationRequested)
        {
            // Попытка выполнения
            try
            {
                // Цикл по всем подписчикам, основанным на ожидании
                foreach (var scope in _scopes.Values)
                {
                    // Выполнение проверки на возможность вызова события
                    scope.Detach();
                }
                // Распространить события
                DispatchQueuedEvents();
            }
                // Перехват исключения
            catch (Exception ex)
            {
                // Логгирование
                ErrorLogger
                    .GetLogger(
                        "SelfDiagnostics")
                    .LogInfoException(ex,
                        "Ошибка при распространении события");
            }
            // Уходим в режим ожидания
            finally
            {
                // Sleeping in finally keeps the one-second period even after an exception, so a
                // recurring failure cannot spin the thread. Disposal is noticed only after the
                // current sleep ends, up to about a second later.
                Thread.Sleep(EventDistributionPeriodMs);
            }
        }
    }

    /// <summary>
    /// Закрытие изначальной проблемы
    /// </summary>
    /// <param name="issue">Проблема</param>
    /// <returns>true, если закрытая проблема уже известна</returns>
    private bool
        TryUpdateResolvedIssue(
            DiagnosticIssue issue)
    {
        // Если проблема не закрыта
        if (!ContainsIssue(
            issue.Code,
            issue.Initiator,
            IssueStatus.Resolved))
        {
            // Конец выполнения
            return false;
        }

        // Получение пары, проблема + информация о закрытии
        var
            resolved =
                FindIssue(issue.Code,
                    issue.Initiator,
                    IssueStatus.Resolved);
        // Если дата больше или равна
        if (resolved.DateTime >= issue.DateTime)
        {
            // Конец выполнения
            return true;
        }

        // Новая дата закрытия
        resolved.DateTime = issue.DateTime;
        // Новое значение закрытия
        resolved.Value = issue.Value;
        // Добавление события
        _events.Enqueue(
            new
                Tuple<EventStatusType,
                    DiagnosticIssue
                >(EventStatusType.Resolved, issue));
        // Если активной проблемы нет
        if (!ContainsIssue(issue.Code,
            issue.Initiator,
            IssueStatus.Actual))
        {
            // Успешное завершение
            return true;
        }

        // Получение активной проблемы
        var
            actual =
                FindIssue(issue.Code,
                    issue.Initiator,
                    IssueStatus.Actual);
        // Удаление активной проблемы из списка проблем.
        _issues
            .Remove(actual);
        // Успешное завершение
        return true;
    }

    /// <summary>
    /// Проверка наличия проблемы в списке известных и в зависимости от статуса
    /// </summary>
    /// <param name="code">Код проблемы</param>
    /// <param name="initiator">Инициатор</param>
    /// <param name="status">Статус</param>
    private bool
        ContainsIssue(
            IssueCode code, string initiator, IssueStatus status)
    {
        // Создание
        var
            c =
                new
                    IssueKeyMatcher
                {
                    Code = code,
                    Initiator = initiator,
                    Status = status
                };
        // Linear scan under the caller's lock; the key is code, initiator and status together, so
        // one code and initiator can exist at most once as Actual and once as Resolved.
        return _issues
            .Any(c.Matches);
    }

    /// <summary>
    /// Поиск проблемы в списке известных и в зависимости от статуса
    /// </summary>
    /// <param name="code">Код проблемы</param>
    /// <param name="initiator">Инициатор</param>
    /// <param name="status">Статус</param>
    private DiagnosticIssue
        FindIssue(
            IssueCode code, string initiator, IssueStatus status)
    {
        // Создание
        var
            c =
                new
                    IssueKeyFinder
                {
                    Code = code,
                    Initiator = initiator,
                    Status = status
                };
        // First throws if nothing matches, so every caller checks ContainsIssue under the same
        // lock beforehand.
        return _issues
            .First(c.Matches);
    }

    /// <summary>
    /// Изначально зарегистрированное событие
    /// </summary>
    /// <param name="issue">Проблема</param>
    private void OnSourceIssueDetected(DiagnosticIssue issue)
    {
        // Source events can arrive on any thread; routing through AddIssue gives them the same
        // locking, duplicate check and error logging.
        AddIssue(issue);
    }

    /// <summary>
    /// Изначально зарегистрированное событие
    /// </summary>
    /// <param name="issue">Проблема</param>
    private void OnSourceIssueResolved(DiagnosticIssue issue)
    {
        // Routed through ResolveIssue for the same locking, date check and error logging as direct
        // calls.
        ResolveIssue(issue);
    }
    #endregion Self-diagnostics (private)

    /// <summary>
    /// Условие проверки наличия проблемы
    /// </summary>
    private sealed class IssueKeyMatcher
    {
        /// <summary>
        /// Fields are filled per lookup and read by Matches; an instance is built for each
        /// ContainsIssue call.
        /// </summary>
        public IssueCode Code;
        /// <summary>
        /// Compared with Equals on the stored issue's Initiator, so an issue stored with a null
        /// Initiator throws during the lookup.
        /// </summary>
        public string Initiator;
        /// <summary>
        /// Status is part of the key, so an Actual and a Resolved entry with the same code and
        /// initiator count as different issues.
        /// </summary>
        public IssueStatus Status;

        /// <summary>
        /// Same predicate as IssueKeyFinder.Matches; both must stay identical or ContainsIssue and
        /// FindIssue will disagree and First can throw.
        /// </summary>
        internal bool Matches(DiagnosticIssue issue)
        {
            // Ordinal, case-sensitive string comparison: "A" and "a" are different initiators.
            return issue.Code == Code
                   && issue.Initiator.Equals(Initiator)
                   && issue.Status == Status;
        }
    }

    /// <summary>
    /// Условие поиска проблемы
    /// </summary>
    private sealed class IssueKeyFinder
    {
        /// <summary>
        /// Used only by FindIssue; fields are set per call like IssueKeyMatcher.
        /// </summary>
        public IssueCode Code;
        /// <summary>
        /// Must match the Initiator semantics of IssueKeyMatcher for the Contains-then-Find pattern
        /// to hold.
        /// </summary>
        public string Initiator;
        /// <summary>
        /// Status selects between the Actual and Resolved entry for the same code and initiator.
        /// </summary>
        public IssueStatus Status;

        /// <summary>
        /// Kept identical to IssueKeyMatcher.Matches so a positive ContainsIssue guarantees First
        /// finds an element.
        /// </summary>
        internal bool Matches(DiagnosticIssue issue)
        {
            // Ordinal Equals on the stored issue's Initiator, as in IssueKeyMatcher.
            return issue.Code == Code
                   && issue.Initiator.Equals(Initiator)
                   && issue.Status == Status;
        }
    }
}
