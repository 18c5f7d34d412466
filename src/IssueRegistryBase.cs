/*
 * Tracks self-diagnostics issues in a shared list keyed by issue code, initiator and status, and
 * turns each change into a queued Detected, Resolved or Removed event. Reports arrive through
 * AddIssue and ResolveIssue, or from registered notifiers and sinks whose IssueRaised and
 * IssueCleared events route to those methods. All list changes and enqueues happen under one lock.
 * A background loop started by StartEventDistributor polls the sinks once per second and then
 * drains the queue, raising the public events on its own thread. Dispose stops that loop and
 * detaches from every notifier and sink.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.SelfDiagnostics.Handler;
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.Util;

public abstract class IssueRegistryBase : IService, IDisposable, ISelfDiagnosticsReporter2
{
    // в коллекцию отправляются сообщения с задержкой в 1 секунду,
    // чтобы избежать совпадения по времени "Detected" и "Resolved"
    private const int PollingIntervalMs = 1000;

    #region private fields
    /// <summary>
    /// Entries are found by code, initiator and status together, so one code and initiator pair can
    /// have both an Actual and a Resolved entry at once.
    /// </summary>
    private readonly List<InternalIssue> _diagnosedIssues = new List<InternalIssue>();

    /// <summary>
    /// Sinks are keyed by runtime type, so there is one per type; unlike notifiers, they are polled
    /// with Check by the distributor loop and disposed in Dispose.
    /// </summary>
    private readonly ConcurrentDictionary<Type, IReleasableResource> _notifierAfterService = new ConcurrentDictionary<Type, IReleasableResource>();
    private readonly ConcurrentDictionary<Type, IIssueNotifier> _notifierBeforeService = new ConcurrentDictionary<Type, IIssueNotifier>();

    /// <summary>
    /// Filled only while _locker is held, but drained by DispatchQueuedEvents without the lock, so
    /// event handlers may call back into the registry without deadlocking.
    /// </summary>
    private readonly ConcurrentQueue<Tuple<EventStatusType, InternalIssue>> _workingQueue = new ConcurrentQueue<Tuple<EventStatusType, InternalIssue>>();

    // Токен для прерывания бесконечного цикла после вызова Dispose()
    private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    // замок на создание новых/удаление
    private readonly object _locker = new object();
    #endregion

    #region ISelfDiagnosticsReporter2

    /// <summary>
    /// These three events fire on whichever thread runs DispatchQueuedEvents, normally the
    /// distributor thread, not the thread that reported the issue.
    /// </summary>
    public event IssueReportedHandler IssueDetected;
    public event IssueReportedHandler IssueResolved;
    public event IssueReportedHandler IssueRemoved;

    /// <summary>
    /// The wrapper is over a copy of the list taken under the lock, so later adds and removals
    /// do not affect its enumeration.
    /// </summary>
    public IReadOnlyCollection<InternalIssue> GetIssues()
    {
        lock (_locker)
            return _diagnosedIssues.ToList().AsReadOnly();
    }

    /// <summary>
    /// Publish new diagnosed problem
    /// </summary>
    /// <param name="problem">Problem event</param>
    public void AddIssue(InternalIssue problem)
    {
        // Exceptions are logged and swallowed, so a notifier whose event leads here never sees a
        // failure from the registry.
        try
        {
            ProcessNewIssue(problem);
        }
        catch (Exception ex)
        {
            LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error adding a problem");
        }
    }

    /// <summary>
    /// Publish resolved diagnosed problem.
    /// </summary>
    /// <param name="problem">Problem event</param>
    public void ResolveIssue(InternalIssue problem)
    {
        try
        {
            ProcessResolvedIssue(problem);
        }
        catch (Exception ex)
        {
            LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error closing the problem");
        }
    }
    #endregion

    /// <summary>
    /// Форс удаления проблем. 
    /// </summary>
    public virtual void SetIssueStatus(IssueCode issueCode, string issueReporter, IssueStatus issueStatus)
    {
        try
        {
            // Only an entry whose status matches issueStatus is removed; if none exists the call
            // does nothing.
            ProcessDelIssue(issueCode, issueReporter, issueStatus);
        }
        catch (Exception ex)
        {
            LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error deleting a problem");
        }
    }

    public virtual void Dispose()
    {
        // Сразу прерываем бесконечный цикл, слишком долго разбирать накопленную очередь
        _cancellationTokenSource.Cancel();

        // Notifiers are only unsubscribed here, while sinks are also disposed below.
        foreach (var item in _notifierBeforeService.Values)
        {
            item.IssueRaised -= OnProblemIsAppeared;
            item.IssueCleared -= OnProblemIsGone;
        }

        foreach (var item in _notifierAfterService.Values)
        {
            item.IssueRaised -= OnProblemIsAppeared;
            item.IssueCleared -= OnProblemIsGone;

            item.Dispose();
        }
    }

    /// <summary>
    /// Обработка обнаруженной проблемы
    /// </summary>
    /// <param name="problem">Problem event</param>
    private void ProcessNewIssue(InternalIssue problem)
    {
        lock (_locker)
        {
            // The duplicate check uses the incoming problem's own status, so a repeated report
            // with the same code, initiator and status is ignored and raises no second Detected
            // event.
            if (IsIssueActual(problem.IssueCode, problem.Initiator, problem.Status))
                return;

            _diagnosedIssues.Add(problem);
            _workingQueue.Enqueue(new Tuple<EventStatusType, InternalIssue>(EventStatusType.Detected, problem));
        }
    }

    /// <summary>
    /// Обработка решённой проблемы
    /// </summary>
    /// <param name="problem">Problem event</param>
    private void ProcessResolvedIssue(InternalIssue problem)
    {
        lock (_locker)
        {
            var hasActual = IsIssueActual(
                problem.IssueCode,
                problem.Initiator, IssueStatus.Actual);
            var hasResolved = IsIssueActual(
                problem.IssueCode,
                problem.Initiator, IssueStatus.Resolved);
            // The normal close path needs an open Actual entry and no Resolved entry yet; every
            // other combination goes through IssueIsResolvedAfterFiltering.
            if (hasActual && !hasResolved)
            {
                var diagnosedIssue = GetIssue(
                    problem.IssueCode,
                    problem.Initiator, IssueStatus.Actual);

                // A resolution that is not newer than the detection is dropped as stale.
                if (diagnosedIssue.DateTime >= problem.DateTime)
                    return;

                // The stored entry is turned into the Resolved entry, so the list keeps one entry
                // for this pair, not two.
                diagnosedIssue.Status = IssueStatus.Resolved;
                diagnosedIssue.DateTime = problem.DateTime;

                // The event carries the incoming problem, not the stored entry.
                _workingQueue.Enqueue(new Tuple<EventStatusType, InternalIssue>(EventStatusType.Resolved, problem));
            }
            else
            {
                if (IssueIsResolvedAfterFiltering(problem))
                    return;

                // With no Actual and no Resolved entry, the resolution is kept as a new entry so a
                // later, older resolution can be filtered against its time.
                _diagnosedIssues.Add(problem);
                _workingQueue.Enqueue(new Tuple<EventStatusType, InternalIssue>(EventStatusType.Resolved, problem));
            }
        }
    }

    /// <summary>
    /// Форс удаления проблем
    /// </summary>
    private void ProcessDelIssue(IssueCode issueCode, string issueReporter, IssueStatus issueStatus)
    {
        lock (_locker)
        {
            if (!IsIssueActual(issueCode, issueReporter, issueStatus))
                return;
            // Safe to call First here because the existence check above ran under the same lock.
            var delProblem = GetIssue(issueCode, issueReporter, issueStatus);
            _diagnosedIssues.Remove(delProblem);
            _workingQueue.Enqueue(new Tuple<EventStatusType, InternalIssue>(EventStatusType.Removed, delProblem));
        }
    }

    /// <summary>
    /// Регистрация нового слушателя
    /// </summary>
    /// <param name="notifierAfterService">Problem notifier</param>
    public void AddSink<T>(T notifierAfterService)
        where T : IReleasableResource
    {
        // Duplicates are detected by runtime type, while the error message names the generic type
        // T.
        if (_notifierAfterService.ContainsKey(notifierAfterService.GetType()))
            throw new InvalidOperationException(string.Format("{0} + {1} already registered",
                "notifier", typeof(T)));

        _notifierAfterService[notifierAfterService.GetType()] = notifierAfterService;
        notifierAfterService.IssueRaised += OnProblemIsAppeared;
        notifierAfterService.IssueCleared += OnProblemIsGone;
    }

    /// <summary>
    /// Регистрация нового слушателя
    /// </summary>
    /// <param name="notifierBeforeService">Problem notifier</param>
    public void AddNotifier<T>(T notifierBeforeService)
        where T : IIssueNotifier
    {
        if (_notifierBeforeService.ContainsKey(notifierBeforeService.GetType()))
            throw new InvalidOperationException(string.Format("{0} + {1} already registered",
                "notifier", typeof(T)));

        _notifierBeforeService[notifierBeforeService.GetType()] = notifierBeforeService;
        notifierBeforeService.IssueRaised += OnProblemIsAppeared;
        notifierBeforeService.IssueCleared += OnProblemIsGone;
    }

    /// <summary>
    /// Запуск задачи по вычитке проблем из локальной коллекции и вызова соответствующих событий
    /// </summary>
    public void StartEventDistributor()
    {
        // Until this runs, queued events are raised only by direct calls to DispatchQueuedEvents.
        ThreadWrapper.Run(DoRaiseEvents, "SelfDiagnostics Event Distributor Thread", ThreadPriority.BelowNormal);
    }

    private void DoRaiseEvents(ThreadArgs threadArgs)
    {
        // An exception in one pass is logged and the loop goes on; a one-second sleep follows
        // every pass, failed or not.
        while (threadArgs.IsNotCanceled && !_cancellationTokenSource.IsCancellationRequested)
        {
            try
            {
                // Each sink is polled before the queue is drained, so events its Check reports
                // during this pass are raised in the same pass.
                foreach (var item in _notifierAfterService.Values)
                {
                    item.Check();
                }

                DispatchQueuedEvents();
            }
            catch (Exception ex)
            {
                LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error distribution event");
            }
            finally
            {
                // Избегаем слишком частого опроса нашей очереди - нагружает CPU
                Thread.Sleep(PollingIntervalMs);
            }
        }
    }

    /// <summary>
    /// Drains until the queue is empty; an exception from a handler or the default branch stops
    /// this drain, and items still queued wait for the next pass.
    /// </summary>
    internal void DispatchQueuedEvents()
    {
        Tuple<EventStatusType, InternalIssue> problem;
        // Выборка доступных значений и обработка каждого бизнес-события
        while (_workingQueue.TryDequeue(out problem))
        {
            switch (problem.Item1)
            {
                case EventStatusType.Detected:
                    OnIssueDetected(problem.Item2);
                    break;
                case EventStatusType.Resolved:
                    OnIssueResolved(problem.Item2);
                    break;
                case EventStatusType.Removed:
                    OnIssueRemoved(problem.Item2);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    protected void OnIssueDetected(InternalIssue problem)
    {
        IssueDetected?.Invoke(problem);

        // Logged after the handlers run, so a throwing handler also skips this log line.
        LogHost.GetLogger2("SelfDiagnostics").LogInfo("The problem is diagnosed: " +
                                      $"Code: {problem.IssueCode}, " +
                                      "Initiator: " + problem.Initiator + ", Meaning: " + problem.Data + ", " +
                                      $"Date: {problem.DateTime}");
    }

    protected void OnIssueResolved(InternalIssue problem)
    {
        IssueResolved?.Invoke(problem);

        LogHost.GetLogger2("SelfDiagnostics").LogInfo("The problem is closed: " +
                                      $"Code: {problem.IssueCode}, " +
                                      "Initiator: " + problem.Initiator + ", Meaning: " + problem.Data + ", " +
                                      $"Date: {problem.DateTime}");
    }

    protected void OnIssueRemoved(InternalIssue problem)
    {
        IssueRemoved?.Invoke(problem);
    }

    /// <summary>
    /// Returns true when the resolution has been fully handled here and must not be added. Example:
    /// an entry Resolved at t=5 makes a report at t=3 return true with no effect, while a report at
    /// t=7 updates the entry to t=7, enqueues Resolved and removes any Actual entry.
    /// </summary>
    private bool IssueIsResolvedAfterFiltering(InternalIssue issue)
    {
        if (!IsIssueActual(issue.IssueCode, issue.Initiator, IssueStatus.Resolved))
            return false;

        var resolveIssue = GetIssue(issue.IssueCode, issue.Initiator, IssueStatus.Resolved);

        if (resolveIssue.DateTime >= issue.DateTime)
            return true;

        // The existing Resolved entry is refreshed with the newer time and data instead of adding
        // a second Resolved entry.
        resolveIssue.DateTime = issue.DateTime;

        resolveIssue.Data = issue.Data;

        _workingQueue.Enqueue(new Tuple<EventStatusType, InternalIssue>(EventStatusType.Resolved, issue));

        // An Actual entry can coexist with a Resolved one, for example after AddIssue re-reports a
        // problem; a newer resolution discards that Actual entry.
        if (!IsIssueActual(issue.IssueCode, issue.Initiator, IssueStatus.Actual))
            return true;

        var issueForDelete = GetIssue(issue.IssueCode, issue.Initiator, IssueStatus.Actual);

        _diagnosedIssues.Remove(issueForDelete);

        return true;
    }

    /// <summary>
    /// Despite its name, this checks for an entry with any given status, using ordinal,
    /// case-sensitive comparison of the initiator.
    /// </summary>
    private bool IsIssueActual(IssueCode issueCode, string issueReporter, IssueStatus status)
    {
        return _diagnosedIssues.Any(e => e.IssueCode == issueCode &&
                                         e.Initiator.Equals(issueReporter) &&
                                         e.Status == status);
    }

    /// <summary>
    /// Throws if nothing matches, so every caller checks with IsIssueActual first while holding
    /// _locker.
    /// </summary>
    private InternalIssue GetIssue(IssueCode issueCode, string issueReporter, IssueStatus status)
    {
        return _diagnosedIssues.First(e => e.IssueCode == issueCode &&
                                           e.Initiator.Equals(issueReporter) &&
                                           e.Status == status);
    }

    /// <summary>
    /// Routes notifier and sink events into the same locked, exception-guarded path as direct
    /// calls.
    /// </summary>
    private void OnProblemIsAppeared(InternalIssue issue)
    {
        AddIssue(issue);
    }

    private void OnProblemIsGone(InternalIssue issue)
    {
        ResolveIssue(issue);
    }
}
