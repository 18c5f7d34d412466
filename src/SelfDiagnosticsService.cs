/*
 * Keeps a locked list of diagnostic issues, each identified by code, initiator and status, and
 * turns incoming reports into queued detected, resolved or removed events. Reports come in through
 * the public Report methods, or from registered notifiers and polling sessions whose IssueRaised
 * and IssueResolved events are routed into those same methods. Every list change and enqueue
 * happens under one lock. A background loop started by StartDistributorThread calls Finish on each
 * polling session, then drains the queue and raises the public events from that one thread about
 * once a second. Stop cancels the loop, unsubscribes from all sources and disposes the polling
 * sessions.
 */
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
/// базовый класс для реализации сервисов самодиагностики
/// </summary>
public abstract class IssueEventDispatcher : IService, IDiagnosticsBase
{
    /// <summary>
    /// Stored issues, matched by code, initiator and status together; every read and write goes
    /// through _myLock.
    /// </summary>
    private readonly List<IssueEventArgs> _issuesHolders = new List<IssueEventArgs>(); 
    /// <summary>
    /// Event sources keyed by their runtime type, so each concrete type can be registered only
    /// once.
    /// </summary>
    private readonly ConcurrentDictionary<Type, IIssueEvents> _issueNotifiers = new ConcurrentDictionary<Type, IIssueEvents>();
    /// <summary>
    /// Polling sessions keyed by runtime type; each distributor pass calls Finish on them, and Stop
    /// disposes them.
    /// </summary>
    private readonly ConcurrentDictionary<Type, IManagedSession> _eventHandlers = new ConcurrentDictionary<Type, IManagedSession>();
    /// <summary>
    /// Producers enqueue while holding the lock; the distributor dequeues without it, which the
    /// concurrent queue permits.
    /// </summary>
    private readonly ConcurrentQueue<Tuple<EventStatusType, IssueEventArgs>> _issueEventsQueue = new ConcurrentQueue<Tuple<EventStatusType, IssueEventArgs>>();
    /// <summary>
    /// Cancelled by Stop and checked once per distributor pass.
    /// </summary>
    private readonly CancellationTokenSource _cts = new CancellationTokenSource();
    private readonly Object _myLock = new Object();
    
    /// <summary>
    /// интервал, с которым поток передает накопленные события обработчикам
    /// </summary>
    private const int IssuesProcessedTimeoutInMilliseconds = 1000;

    /// <summary>
    /// The public events are raised on the distributor thread, not on the thread that reported the
    /// issue.
    /// </summary>
    public event IssueEventHandler IssueDetected;
    public event IssueEventHandler IssueResolved;
    public event IssueEventHandler IssueRemoved;
   
    /// <summary>
    /// Текущие проблемы
    /// </summary>
    public IReadOnlyCollection<IssueEventArgs> GetIssues()
    {
        // The returned wrapper is over a copy taken under the lock.
        lock (_myLock)
        {
            return new ReadOnlyCollection<IssueEventArgs>(_issuesHolders.ToList());
        }
    }

    
    /// <summary>
    /// Exceptions from the update are logged and swallowed, so a notifier reaching this through its
    /// event handler never sees a failure.
    /// </summary>
    public void ReportIssue(IssueEventArgs issueHolder)
    {
        try
        {
            IssueAppeared(issueHolder);
        }
        catch (Exception ex)
        {
            SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка добавлении проблемы");
        }
    }

    public void ReportIssueResolved(IssueEventArgs issueHolder)
    {
        try
        {
            IssueDisappeared(issueHolder);
        }
        catch (Exception ex)
        {
            SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка при закрытии проблемы");
        }
    }

    public virtual void ReportRemoval(IssueCode code, string initiator, IssueStatus status)
    {
        try
        {
            IssuesRemoved(code, initiator, status);
        }
        catch (Exception ex)
        {
            SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка при удалении проблемы");
        }
    }

    /// <summary>
    /// Cancelling only ends the loop at its next check, so a pass in progress, including its
    /// one-second sleep, still completes.
    /// </summary>
    public virtual void Stop()
    {
        if (!_cts.IsCancellationRequested)
        {
            _cts.Cancel();
        }

        foreach (var a in _issueNotifiers.Values)
        {
            a.IssueRaised -= HandleIssueRaised;
            a.IssueResolved -= HandleIssueResolved;
        }

        foreach (var a in _eventHandlers.Values)
        {
            a.IssueRaised -= HandleIssueRaised;
            a.IssueResolved -= HandleIssueResolved;
            a.Dispose();
        }
    }

    private void IssueAppeared(IssueEventArgs issue)
    {
        lock (_myLock)
        {
            // A repeat report for an entry that already exists is only applied for
            // ServerDoesNotResponse and DecodingError, and only when it is newer. For example,
            // with an entry stored at time T, a report at T+5 s updates the stored date and value
            // and queues Detected, while a report at T or earlier is dropped. Repeats with other
            // codes are dropped silently.
            if (IssueExist(issue.Code, issue.Initiator, issue.Status))
            {
                var issueInCollection = GetIssue(issue.Code, issue.Initiator, issue.Status);
                // GetIssue uses the same predicate as IssueExist under the same lock, so this
                // guard is not expected to trigger.
                if (issueInCollection == null)
                {
                    return;
                }
                if ((issueInCollection.Code != IssueCode.ServerDoesNotResponse) && (issueInCollection.Code != IssueCode.DecodingError))
                {
                    return;
                }
                if (issueInCollection.DateTime >= issue.DateTime)
                {
                    return;
                }
                issueInCollection.DateTime = issue.DateTime;
                issueInCollection.Value = issue.Value;
                // The queued event carries the incoming arguments, while the list keeps the
                // updated existing entry.
                _issueEventsQueue.Enqueue(new Tuple<EventStatusType, IssueEventArgs>(EventStatusType.Detected,issue));
            }
            else
            {
                // The list stores the reported object itself, so later status or date changes
                // modify that same instance.
                _issuesHolders.Add(issue);
                _issueEventsQueue.Enqueue(new Tuple<EventStatusType, IssueEventArgs>(EventStatusType.Detected, issue));
            }
        }
    }

    private void IssueDisappeared(IssueEventArgs issue)
    {
        lock (_myLock)
        {
            // Three outcomes are possible. If an actual entry exists and no resolved one does,
            // that entry is switched to Resolved in place, but only for a newer report. If a
            // resolved entry exists, ResolutionExist takes over. If neither exists, the resolution
            // is stored as a new entry.
            var isActualIssueExist = IssueExist(issue.Code, issue.Initiator, IssueStatus.Actual);
            var isResolvedIssueExist = IssueExist(issue.Code, issue.Initiator, IssueStatus.Resolved);
            if (isActualIssueExist && !isResolvedIssueExist)
            {
                var actIssueInCollection = GetIssue(issue.Code, issue.Initiator, IssueStatus.Actual);
                if (actIssueInCollection == null)
                {
                    return;
                }
                // An older or equal-time resolution leaves the actual entry unchanged and queues
                // nothing.
                if (actIssueInCollection.DateTime >= issue.DateTime)
                {
                    return;
                }
                actIssueInCollection.Status = IssueStatus.Resolved;
                actIssueInCollection.DateTime = issue.DateTime;
                _issueEventsQueue.Enqueue(new Tuple<EventStatusType, IssueEventArgs>(EventStatusType.Resolved,issue));
                return;
            }
            
            if(!ResolutionExist(issue))
            {
                _issuesHolders.Add(issue);
                _issueEventsQueue.Enqueue(new Tuple<EventStatusType, IssueEventArgs>(EventStatusType.Resolved, issue));
            }
        }
    }

    private void IssuesRemoved(IssueCode code, string initiator, IssueStatus status)
    {
        lock (_myLock)
        {
            // Only the entry matching all three keys is removed, and the stored entry, not a new
            // argument object, is what the Removed event carries.
            if (!IssueExist(code, initiator, status)) 
            {
                return;
            }

            var issColl = GetIssue(code, initiator, status);
            if (issColl == null)
            {
                return;
            }

            _issuesHolders.Remove(issColl);
            _issueEventsQueue.Enqueue(new Tuple<EventStatusType, IssueEventArgs>(EventStatusType.Removed, issColl));
        }
    }

    public void RegisterNotifier<T>(T notifier) where T : IIssueEvents
    {
        // The key is the runtime type, not T, so two instances of the same concrete class cannot
        // both be registered.
        if (_issueNotifiers.ContainsKey(notifier.GetType()))
        {
            throw new InvalidOperationException($"{"notifier"} + {typeof(T)} уже зарегистрирован");
        }
        _issueNotifiers[notifier.GetType()] = notifier;
        notifier.IssueRaised += HandleIssueRaised;
        notifier.IssueResolved += HandleIssueResolved;
    }

    public void RegisterPollingNotifier<T>(T handler) where T : IManagedSession
    {
        if (handler == null)
        {
            throw new ArgumentNullException("notifier");
        }

        // Polling sessions take part in the same routing as notifiers, and additionally get Finish
        // called on every distributor pass.
        if (_eventHandlers.ContainsKey(handler.GetType()))
        {
            throw new InvalidOperationException($"{"notifier"} + {typeof(T)} уже зарегистрирован");
        }
        _eventHandlers[handler.GetType()] = handler;
        handler.IssueRaised += HandleIssueRaised;
        handler.IssueResolved += HandleIssueResolved;
    }

    public void StartDistributorThread()
    {
        ThreadUtils.CreateThread(CheckAndApplyChanges, "SelfDiagnostics Event Distributor Thread", ThreadPriority.BelowNormal).Start();
    }

    /// <summary>
    /// Инвокает события (заметим – в одном потоке)
    /// </summary>
    internal void DistributeQueuedEvents()
    {
        Tuple<EventStatusType, IssueEventArgs> issTuple;
        // Draining continues until the queue is empty, including items added meanwhile. If a
        // handler throws, the dequeued item is not retried, and the rest stay queued for the next
        // pass.
        while (_issueEventsQueue.TryDequeue(out issTuple))
        {
            switch (issTuple.Item1)
            {
                case EventStatusType.Detected:
                    OnIssueDetected(issTuple.Item2);
                    break;
                case EventStatusType.Resolved:
                    OnIssueResolved(issTuple.Item2);
                    break;
                case EventStatusType.Removed:
                    OnIssueRemoved(issTuple.Item2);
                    break;
                default:
                    // Unreachable for the three values this class enqueues.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
    
    protected void OnIssueDetected(IssueEventArgs issue)
    {
        // Subscribers run before the log line, so a throwing subscriber prevents the entry from
        // being logged.
        IssueDetected?.Invoke(issue);
        SelfDiagnosticsLog.Logger.LogInfo("Диагностирована проблема: " 
                            + $"Код: {issue.Code}, " 
                            + $"Инициатор: {issue.Initiator}, " 
                            + $"Значение: {issue.Value}, " 
                            + $"Дата: {issue.DateTime}");
    }

    protected void OnIssueResolved(IssueEventArgs issueHolder)
    {
        IssueResolved?.Invoke(issueHolder);
        SelfDiagnosticsLog.Logger.LogInfo("Закрыта проблема: "
                            + $"Код: {issueHolder.Code}, "
                            + $"Инициатор: {issueHolder.Initiator}, "
                            + $"Значение: {issueHolder.Value}, "
                            + $"Дата: {issueHolder.DateTime}");

    }

    protected void OnIssueRemoved(IssueEventArgs issueHolder)
    {
        IssueRemoved?.Invoke(issueHolder);
    }
    
    private void CheckAndApplyChanges()
    {
        while (!_cts.IsCancellationRequested)
        {
            try
            { 
                // Finish runs before the drain, so anything queued while it runs is distributed in
                // the same pass.
                foreach (var checker in _eventHandlers.Values)
                {
                    checker.Finish();
                }

                DistributeQueuedEvents();
            }
            catch (Exception ex)
            {
                SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка при распространении события");
            }
            finally
            {
                // Sleeping in finally makes a failing pass wait the full interval too, so repeated
                // errors are logged at most about once a second.
                Thread.Sleep(IssuesProcessedTimeoutInMilliseconds);
            }
        }
    }
    
    #region Вспомогательные методы

    private bool ResolutionExist(IssueEventArgs issue)
    {
        // Returns true whenever a resolved entry already exists and false when none does; the
        // caller adds a new entry only on false.
        if (!IssueExist(issue.Code, issue.Initiator, IssueStatus.Resolved)) 
        {
            return false;
        }
        var resolutionInCollection = GetIssue(issue.Code, issue.Initiator, IssueStatus.Resolved);
        if (resolutionInCollection == null) 
        {
            return false;
        }
        // Given a stored resolution at T, a repeat at T or earlier changes nothing. A repeat at
        // T+5 s refreshes its date and value, queues Resolved, and drops any actual entry
        // re-raised meanwhile, leaving only the resolved record.
        if (resolutionInCollection.DateTime >= issue.DateTime)
        {
            return true;
        }
        resolutionInCollection.DateTime = issue.DateTime;
        resolutionInCollection.Value = issue.Value;
        _issueEventsQueue.Enqueue(new Tuple<EventStatusType, IssueEventArgs>(EventStatusType.Resolved,issue));
        if (IssueExist(issue.Code, issue.Initiator, IssueStatus.Actual))
        {
            var actualIssue = GetIssue(issue.Code, issue.Initiator, IssueStatus.Actual);
            if (actualIssue == null)
            {
                return true;
            }
            _issuesHolders.Remove(actualIssue);
        }
        return true;
    }

    private bool IssueExist(IssueCode code, string initiator, IssueStatus status)
    {
        // Initiators must match exactly with string Equals, which is case-sensitive and ordinal.
        return _issuesHolders.Any(iss => iss.Code == code && iss.Initiator.Equals(initiator) && iss.Status == status);
    }

    private IssueEventArgs GetIssue(IssueCode code, string initiator, IssueStatus status)
    {
        return _issuesHolders.FirstOrDefault(iss => iss.Code == code && iss.Initiator.Equals(initiator) && iss.Status == status);
    }

    private void HandleIssueRaised(IssueEventArgs e)
    {
        ReportIssue(e);
    }

    private void HandleIssueResolved(IssueEventArgs e)
    {
        ReportIssueResolved(e);
    }
    #endregion
}

/// <summary>
/// Holds an endpoint and credentials set once in the constructor and exposed read-only; it does no
/// connecting or checking itself.
/// </summary>
public class AuthenticatedConnection
{
    private readonly string _endpoint;
    private readonly AuthInfo _credentials;

    public AuthenticatedConnection(string endpoint, AuthInfo credentials)
    {
        _endpoint = endpoint;
        _credentials = credentials;
    }

    public string Endpoint => _endpoint;

    public AuthInfo Credentials => _credentials;
}
