/*
 * Raises and clears self-diagnostics issues, either from samples taken whenever Execute is called
 * or from channel events pushed by a subscription listener. IssueNotifierBase holds the IsActive
 * flag and the IssueDetected and IssueCleared events that every notifier here reports through.
 * Load monitors and ArchiveThinSampler act in Execute. The channel watchers subscribe to each
 * enabled configured channel when constructed, re-subscribe on server config changes, and react to
 * listener events. Timed checks ask an IRangeChecker whether 30000 ms have passed since a stored
 * UTC time, so a condition must persist or repeat before an issue is raised (again).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics.Issues;

public abstract class IssueNotifierBase : IDisposable, IIssueNotifier, IWorkItem
{
    /// <summary>
    /// Set by RaiseIssue and cleared by ResolveIssue; there is one flag per notifier instance, so
    /// in the channel watchers all channels share it.
    /// </summary>
    protected bool IsActive;

    public event IssueHandler IssueDetected;
    public event IssueHandler IssueCleared;

    /// <summary>
    /// The channel watchers keep this empty default and act only through listener events.
    /// </summary>
    public virtual void Execute()
    {
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Actual is always raised; Resolved is passed on only while an issue is active, so repeated
    /// resolutions through Notify after one raise produce a single IssueCleared. Any other status
    /// throws.
    /// </summary>
    protected void Notify(ReportedIssue issue)
    {
        switch (issue.Status)
        {
            case IssueStatus.Actual:
                RaiseIssue(issue);
                break;
            case IssueStatus.Resolved:
                ResolveIfActive(issue);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected void RaiseIssue(ReportedIssue issue)
    {
        // The flag is set before invoking, so handlers already see the notifier as active; with no
        // subscribers the call only sets the flag.
        IsActive = true;
        IssueDetected?.Invoke(issue);
    }

    protected void ResolveIssue(ReportedIssue issue)
    {
        IsActive = false;
        IssueCleared?.Invoke(issue);
    }

    protected void ResolveIfActive(ReportedIssue issue)
    {
        if (!IsActive)
            return;
        ResolveIssue(issue);
    }
}

/// <summary>
/// Наблюдение за состоянием процесса
/// </summary>
internal  abstract class LoadMonitorBase: IssueNotifierBase
{
    /// <summary>
    /// A load above the threshold must be seen again after this interval before the issue is
    /// raised.
    /// </summary>
    private const int LOAD_NOTIFICATION_TIMEOUT_MSEC = 30000;

    private readonly IRangeChecker _timeComparer;
    private readonly int _warningThresholdValue;
    private readonly IssueCode _issue;
    private DateTime _issueTime;
    private bool _isIssueOccurred;

    /// <summary>
    /// Written by ReadLoad and read immediately afterwards in Execute.
    /// </summary>
    protected double CurrentLoad;

    protected readonly IPerformanceSource PerformanceSource;

    protected LoadMonitorBase(IPerformanceSource performanceProvider, IRangeChecker timeComparer,
        int warningThresholdValue, IssueCode issue)
    {
        if (performanceProvider == null)
            throw new ArgumentNullException(nameof(performanceProvider));
        if (timeComparer == null)
            throw new ArgumentNullException(nameof(timeComparer));

        _warningThresholdValue = warningThresholdValue;
        _issue = issue;

        PerformanceSource = performanceProvider;
        _timeComparer = timeComparer;
    }

    /// <summary>
    /// Example with threshold 75: a reading of 80 at t=0 stores _issueTime; 85 at t=10 s returns;
    /// 90 at t=31 s raises and clears the pending flag; 60 at t=40 s sends a Resolved issue because
    /// IsActive is set.
    /// </summary>
    public override void Execute()
    {
        try
        {
            ReadLoad();

            // Strictly greater, so a reading of exactly 75 counts as normal.
            bool thresholdIsAchieved = CurrentLoad > _warningThresholdValue;
            if (!thresholdIsAchieved && IsActive)
            {
                Notify(new ReportedIssue(_issue)
                {
                    AddInformation = CurrentLoad.ToString(CultureInfo.InvariantCulture),
                    Status = IssueStatus.Resolved
                });
                // Dropping the pending state means a later rise starts a new 30 s wait.
                _isIssueOccurred = false;
            }
            else if (!thresholdIsAchieved)
                _isIssueOccurred = false;
            else
            {
                if (_isIssueOccurred)
                {
                    // Until the checker reports the interval has passed, the sample is ignored and
                    // _issueTime is kept.
                    if (!_timeComparer.IsReached(DateTime.UtcNow, _issueTime, LOAD_NOTIFICATION_TIMEOUT_MSEC))
                        return;

                    var issue = new ReportedIssue(_issue) { AddInformation = CurrentLoad.ToString(CultureInfo.InvariantCulture) };
                    // Raised directly rather than through Notify. Repeated raises are allowed
                    // while the load stays high.
                    RaiseIssue(issue);
                    // Clearing the flag makes the next high reading start a new window, so
                    // sustained overload raises the issue again at most once per window.
                    _isIssueOccurred = false;
                }
                else
                {
                    _issueTime = DateTime.UtcNow;
                    _isIssueOccurred = true;
                }
            }            
        }
        catch (Exception exc)
        {
            // Any exception from ReadLoad or from event handlers is logged and swallowed, and the
            // monitor's state stays as it was before the failure.
            ErrorLogger.GetLogger("SelfDiagnostics").LogInfoException(exc, "Ошибка при попытке получения данных о загрузки");
        }
    }
    /// <summary>
    /// Implementations must assign CurrentLoad; Execute compares whatever value it holds
    /// afterwards.
    /// </summary>
    protected abstract void ReadLoad();
}

internal sealed class ProcessCpuMonitor: LoadMonitorBase
{
    public ProcessCpuMonitor(IPerformanceSource performanceProvider, IRangeChecker timeComparer)
        :base( performanceProvider, timeComparer, 75, Gardalor.SelfDiagnostics.Issues.IssueCode.ProcessCpuOverload)
    {
    }

    protected override void ReadLoad()
    {
        // Compared with the threshold 75 passed to the base constructor.
        CurrentLoad = PerformanceSource.ProcessPerformanceProvider.CpuLoad;
    }
}
internal sealed class TotalCpuMonitor: LoadMonitorBase
{
    public TotalCpuMonitor(IPerformanceSource performanceProvider, IRangeChecker timeComparer)
        : base(performanceProvider, timeComparer, 75, Gardalor.SelfDiagnostics.Issues.IssueCode.TotalCpuOverload)
    {
    }

    protected override void ReadLoad()
    {
        CurrentLoad = PerformanceSource.NotificationLoadProvider.CpuLoad;
    }
}


internal sealed class TotalMemoryUsageSampler: LoadMonitorBase
{
    public TotalMemoryUsageSampler(IPerformanceSource performanceProvider, IRangeChecker timeComparer)
        : base(performanceProvider, timeComparer, 75, Gardalor.SelfDiagnostics.Issues.IssueCode.TotalMemoryOverload)
    {
    }

    protected override void ReadLoad()
    {
        // The memory percentage is compared with the same threshold of 75.
        var memoryOccupancyPercents = PerformanceSource.NotificationLoadProvider.GetMemoryOccupancyPercents();
        CurrentLoad = memoryOccupancyPercents;
    }
}

/// <summary>
/// Keeps the listener subscribed to exactly the enabled channels of the current configuration.
/// Derived classes attach to ChannelListener.Event and must detach before calling base Dispose.
/// </summary>
internal abstract class ChannelWatcherBase : IssueNotifierBase
{
    protected readonly ISubscriptionSession ChannelListener;

    protected readonly IChannelsConfigReader ChannelsConfigReader;
    private readonly ICommonConfigReader _commonConfigReader;
    /// <summary>
    /// Ids subscribed by the last SetupChannels; RemoveAttachedHandlers uses them to cancel those
    /// subscriptions.
    /// </summary>
    private List<Guid> _configAttachedChannels = new List<Guid>();

    protected ChannelWatcherBase(IChannelsConfigReader channelsConfigReader, ICommonConfigReader commonConfigReader, ISubscriptionSession realTimeCameraChannelListener)
    {
        if (channelsConfigReader == null)
            throw new ArgumentNullException(nameof(channelsConfigReader));
        if (commonConfigReader == null)
            throw new ArgumentNullException(nameof(commonConfigReader));
        if (realTimeCameraChannelListener == null)
            throw new ArgumentNullException(nameof(realTimeCameraChannelListener));

        // Construction fails unless a channels configuration already exists.
        if (!channelsConfigReader.ConfigExists)
            throw new InvalidOperationException($"{nameof(channelsConfigReader)} нет конфигурации");

        ChannelListener = realTimeCameraChannelListener;
        ChannelsConfigReader = channelsConfigReader;
        _commonConfigReader = commonConfigReader;
        // The handler is attached before the first setup, so a change arriving during construction
        // also triggers a re-setup.
        _commonConfigReader.ConfigOnServerChanged += CommonConfigReaderOnConfigOnServerChanged;

        SetupChannels();
    }

    /// <summary>
    /// Cancels the channels subscribed by the last setup and then disposes the listener. Derived
    /// classes detach their handler before calling this.
    /// </summary>
    public override void Dispose()
    {
        RemoveAttachedHandlers();
        ChannelListener.Dispose();
    }

    /// <summary>
    /// The handler detaches itself while re-subscribing and attaches again afterwards, so every
    /// server config change triggers a re-setup.
    /// </summary>
    private void CommonConfigReaderOnConfigOnServerChanged()
    {
        _commonConfigReader.ConfigOnServerChanged -= CommonConfigReaderOnConfigOnServerChanged;
        SetupChannels();
        _commonConfigReader.ConfigOnServerChanged += CommonConfigReaderOnConfigOnServerChanged;
    }

    private void SetupChannels()
    {
        // Cancelling first drops channels that were removed or disabled since the previous setup.
        RemoveAttachedHandlers();
        var channelIds = ChannelsConfigReader
            .GetAllConfigs()
            .Where(ch => !ch.ChDef.IsDisabled)
            .Select(ch => ch.ChDef.Id)
            .ToList();
        foreach (var channelId in channelIds)
            ChannelListener.Subscribe(channelId);
        // Replaces the list that RemoveAttachedHandlers has just emptied.
        _configAttachedChannels = channelIds;
    }

    private void RemoveAttachedHandlers()
    {
        foreach (var channelId in _configAttachedChannels)
            ChannelListener.CancelDeviceConnection(channelId);
        _configAttachedChannels.Clear();
    }
}

internal sealed class ConnectionLossWatcher : ChannelWatcherBase
{
    private const int CONNECTION_UNAVAILABLE_INTERVAL = 30000;

    private readonly IRangeChecker _timeComparer;
    /// <summary>
    /// Per channel, the time loss was first seen or last reported; a channel without an entry is
    /// treated as connected.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTime> _channelsConnectionUnavailable;

    public ConnectionLossWatcher(IChannelsConfigReader channelsConfigReader,
        ICommonConfigReader commonConfigReader,
        ISubscriptionSession realTimeCameraChannelListener,
        IRangeChecker timeComparer)
        : base(channelsConfigReader, commonConfigReader, realTimeCameraChannelListener)
    {
        _channelsConnectionUnavailable = new ConcurrentDictionary<Guid, DateTime>();

        if (timeComparer == null)
            throw new ArgumentNullException(nameof(timeComparer));

        _timeComparer = timeComparer;

        // Listener state is reset for each connection event type before the handler is attached.
        ChannelListener.Reset<DeviceContiniousNoConnectionEvent>();
        ChannelListener.Reset<DeviceNoDataConnectionEvent>();
        ChannelListener.Reset<DeviceConnectionAttemptEvent>();
        ChannelListener.Reset<DeviceEstablishedDataConnectionEvent>();
        ChannelListener.Reset<DeviceContiniousNoConnectionEvent>();

        ChannelListener.Event += RealTimeFrameDispachterOnEvent;

    }

    public override void Dispose()
    {
        // Detached first so no event reaches this watcher after base Dispose disposes the
        // listener.
        ChannelListener.Event -= RealTimeFrameDispachterOnEvent;
        base.Dispose();
    }

    private void RealTimeFrameDispachterOnEvent(object o, IChannelStatus eventInfo)
    {
        HandleEvent(eventInfo);
    }

    private void HandleEvent(IChannelStatus eventInfo)
    {
        // All three event types feed the same timing logic; other event types are ignored.
        if (eventInfo.EventType == typeof(DeviceNoDataConnectionEvent) ||
            eventInfo.EventType == typeof(DeviceContiniousNoConnectionEvent) ||
            eventInfo.EventType == typeof(DeviceConnectionAttemptEvent))
        {
            TryUpdateConnectionTimeIfNeed(eventInfo.ChannelId, eventInfo.EventType);
            return;
        }
        if (eventInfo.EventType == typeof(DeviceEstablishedDataConnectionEvent))
        {
            RemoveConnectionTime(eventInfo.ChannelId);
            return;
        }
    }

    private void TryUpdateConnectionTimeIfNeed(Guid channelId, Type eventType)
    {
        var channelHandle = _channelsConnectionUnavailable.ContainsKey(channelId);
        // A connection attempt alone does not start tracking; only no-data and no-connection
        // events open an entry, though attempts on a tracked channel can still trigger a report.
        if (!channelHandle && eventType == typeof(DeviceConnectionAttemptEvent))
            return;
        if (!channelHandle)
        {
            // The first loss event only records the time; nothing is raised yet.
            _channelsConnectionUnavailable.TryAdd(channelId, DateTime.UtcNow);
            return;
        }

        if (!_channelsConnectionUnavailable.TryGetValue(channelId, out DateTime previous))
            return;
        // Example: a no-data event at t=0 adds an entry; another at t=10 s returns here; one at
        // t=31 s raises the issue and restamps the entry, so an ongoing loss is reported about
        // once per 30 s.
        if (!_timeComparer.IsReached(DateTime.UtcNow, previous, CONNECTION_UNAVAILABLE_INTERVAL))
            return;

        var issue = CreateIssue(channelId);
        // The compare-and-swap only replaces the stored time if it still equals the value read;
        // the stamp moves even when the channel is no longer in the config.
        _channelsConnectionUnavailable.TryUpdate(channelId, DateTime.UtcNow, previous);
        if (issue == null)
            return;

        RaiseIssue(issue);
    }

    private void RemoveConnectionTime(Guid channelId)
    {
        // Established connections on untracked channels report nothing.
        if (!_channelsConnectionUnavailable.ContainsKey(channelId))
            return;
        DateTime time;
        _channelsConnectionUnavailable.TryRemove(channelId, out time);
        var issue = CreateIssue(channelId);
        if (issue == null)
            return;
        // ResolveIssue is called directly, so it clears IsActive without checking it.
        issue.Status = IssueStatus.Resolved;

        ResolveIssue(issue);
    }

    /// <summary>
    /// Reads the full config on each call and returns null when the channel is no longer
    /// configured.
    /// </summary>
    private ReportedIssue CreateIssue(Guid channelId)
    {
        ChannelFullConfig[] channelConfigs = ChannelsConfigReader.GetAllConfigs().ToArray();

        if (channelConfigs.All(t => t.ChDef.Id != channelId))
        {
            return null;
        }
        ChannelFullConfig channelConfig = channelConfigs
            .First(channel => channel.ChDef.Id == channelId);
        string addressPoint = IAddressFormatter.GetAddressPointWithExtractedPassword(channelConfig.ChDef.AddressPoint);
        // The address point is passed through IAddressFormatter before it goes into the
        // description.
        string description = $"{channelConfig.ChDef.Name}, {addressPoint}";
        return new ReportedIssue(IssueCode.DeviceConnectionHasBeenLost) { AddInformation = description, Description = description };
    }
}

internal sealed class AuthorizationErrorWatcher : ChannelWatcherBase
{
    private const int TIME_INTERVAL = 30000;

    private readonly IRangeChecker _timeComparer;
    /// <summary>
    /// Per channel, the time of the last reported authorization error.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTime> _myQueues;

    public AuthorizationErrorWatcher(IChannelsConfigReader channelsConfigReader,
        ICommonConfigReader commonConfigReader,
        ISubscriptionSession realTimeCameraChannelListener,
        IRangeChecker timeComparer)
        : base(channelsConfigReader, commonConfigReader, realTimeCameraChannelListener)
    {
        _myQueues = new ConcurrentDictionary<Guid, DateTime>();

        if (timeComparer == null)
            throw new ArgumentNullException(nameof(timeComparer));

        _timeComparer = timeComparer;

        ChannelListener.Reset<DeviceUnauthorizedErrorEvent>();

        ChannelListener.Event += RealTimeFrameDispachterOnEvent;
    }

    public override void Dispose()
    {
        ChannelListener.Event -= RealTimeFrameDispachterOnEvent;
        base.Dispose();
    }

    private void RealTimeFrameDispachterOnEvent(object o, IChannelStatus eventInfo)
    {
        if (eventInfo.EventType == typeof(DeviceUnauthorizedErrorEvent))
            HandleEvent(eventInfo);
    }

    private void HandleEvent(IChannelStatus eventInfo)
    {
        DateTime time;
        // The first error on a channel is stored and reported at once.
        if (!_myQueues.TryGetValue(eventInfo.ChannelId, out time))
        {
            if (!_myQueues.ContainsKey(eventInfo.ChannelId))
                _myQueues.TryAdd(eventInfo.ChannelId, DateTime.UtcNow);
            HandleUnauthorizedError(eventInfo.ChannelId);
            return;
        }

        // Example: errors at t=0, t=10 s and t=31 s report only at 0 and 31, restamping at 31.
        if (!_timeComparer.IsReached(DateTime.UtcNow, time, TIME_INTERVAL))
            return;

        _myQueues[eventInfo.ChannelId] = DateTime.UtcNow;

        HandleUnauthorizedError(eventInfo.ChannelId);
    }

    private void HandleUnauthorizedError(Guid channelId)
    {
        // Single throws if the channel is missing from the config or listed twice.
        var channelConfig = ChannelsConfigReader
            .GetAllConfigs()
            .Single(channel => channel.ChDef.Id == channelId);
        string addressPoint = IAddressFormatter.GetAddressPointWithExtractedPassword(channelConfig.ChDef.AddressPoint);
        var description = $"{channelConfig.ChDef.Name}, {addressPoint}";
        var diagnosticsInformation = new ReportedIssue(IssueCode.DeviceHasAuthorizationError)
        {
            AddInformation = description,
            Description =
            $"{channelConfig.ChDef.Name}, {addressPoint}"
        };
        // This watcher only raises; no event here clears an authorization issue.
        RaiseIssue(diagnosticsInformation);

    }
}

internal sealed class ArchiveThinSampler : IssueNotifierBase
{
    private readonly IChannelAnalyser _channelAnalyser;
    /// <summary>
    /// Starts at 0, so any positive value on the first run raises the issue.
    /// </summary>
    private int _lastArchiveThinDepthDays;

    public ArchiveThinSampler(IChannelAnalyser channelAnalyser)
    {
        if (channelAnalyser == null)
            throw new ArgumentNullException(nameof(channelAnalyser));

        _channelAnalyser = channelAnalyser;
    }

    public override void Execute()
    {
        var evt = GetArchiveThinIssue(_channelAnalyser.ActualArchiveThinValue);
        if (evt != null)
            Notify(evt);
    }

    private ReportedIssue GetArchiveThinIssue(int currentArchiveThinValue)
    {
        // Example: values 3, 3, 3, 5, 4 give raise, resolve, nothing, raise, resolve; the second 3
        // resolves because IsActive is still set, and Notify's resolve path then clears it.
        if (currentArchiveThinValue <= _lastArchiveThinDepthDays)
        {
            if (!IsActive)
                return null;

            var issue = new ReportedIssue(IssueCode.ArchiveThinning)
            {
                Status = IssueStatus.Resolved,
                AddInformation = currentArchiveThinValue.ToString(),
            };
            // Storing the lower or equal value makes a later increase above it raise again.
            _lastArchiveThinDepthDays = currentArchiveThinValue;

            return issue;
        }

        // Set here, before Notify, which sets it again through RaiseIssue.
        IsActive = true;
        _lastArchiveThinDepthDays = currentArchiveThinValue;
        return new ReportedIssue(IssueCode.ArchiveThinning)
        {
            DateTime = DateTime.UtcNow,
            AddInformation = currentArchiveThinValue.ToString()
        };
    }
}
