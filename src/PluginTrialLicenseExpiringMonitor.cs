/*
 * Watches the trial licenses of a fixed list of plugins and raises a system event when a temporary
 * key has fewer than 9 days left. Shutdown looks up each listed plugin's controller in the
 * registry, keeps those found and starts a timer that fires at once and then daily. Each tick
 * checks every kept controller and skips a plugin if a matching event is already archived from the
 * last 9 days. Otherwise it builds the event from the local server's name and address and passes
 * it to the core event distributor. Dispose stops the timer, and after that Shutdown throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.IoC;
using Gardalor.NewArchive;
using Gardalor.PluginsLicensing;
using Gardalor.RealTimeFrameProviding;

[Component]
public class PluginTrialLicenseExpiringMonitor : IService, IDisposable, IShutdownService
{
    /// <summary>
    /// Only plugins whose ids are listed here are watched.
    /// </summary>
    private static readonly List<Guid> MonitoredPluginIds = new List<Guid>
    {
        new Guid("B102C212-4E53-3BA0-83A3-E761274BCBA9")
    };
    /// <summary>
    /// 24 * 60 * 60 * 1000 = 86,400,000 ms, one day between checks.
    /// </summary>
    private const int CheckIntervalMs = 24 * 60 * 60 * 1000;

    private readonly IPluginLicenseRegistry _pluginLicenseControllersStorage;
    private readonly IServerInfoProvider2 _serverInfoProvider;
    private readonly ICommonConfigReader _commonConfigReader;
    private readonly ICoreEventDistributor _eventDistributor;

    private bool _disposed;
    private readonly Timer _timer; 

    /// <summary>
    /// Starts empty, is filled by Shutdown and is read by OnTimer on timer threads.
    /// </summary>
    private readonly Dictionary<Guid, IPluginLicenseController> _monitoredControllers; 

    public PluginTrialLicenseExpiringMonitor(
        IPluginLicenseRegistry pluginLicenseControllersStorage,
        IServerInfoProvider2 videoServerProvider,
        ICoreEventDistributor eventDistributor,
        ICommonConfigReader commonConfigReader)
    {
        if (pluginLicenseControllersStorage == null)
        {
            throw new ArgumentNullException("pluginLicenseControllersStorage");
        }

        if (videoServerProvider == null)
        {
            throw new ArgumentNullException("videoServerProvider");
        }

        if (eventDistributor == null)
        {
            throw new ArgumentNullException("eventDistributor");
        }

        if (commonConfigReader == null)
        {
            throw new ArgumentNullException("commonConfigReader");
        }

        this._pluginLicenseControllersStorage = pluginLicenseControllersStorage;
        this._serverInfoProvider = videoServerProvider;
        this._commonConfigReader = commonConfigReader;
        this._eventDistributor = eventDistributor;

        this._monitoredControllers = new Dictionary<Guid, IPluginLicenseController>();
        
        // This Timer constructor leaves the timer disabled until Change is called, so no check
        // runs before Shutdown.
        this._timer = new Timer(this.OnTimer);
    }

    public void Shutdown()
    {
        if (this._disposed)
        {
            throw new ObjectDisposedException("PluginTrialLicenseExpiringMonitor");
        }

        foreach (Guid pluginId in MonitoredPluginIds)
        {
            IPluginLicenseController controller;
            if (this._pluginLicenseControllersStorage.TryGetController(pluginId, out controller))
            {
                // Plugins without a registered controller are skipped; Add throws if the plugin id
                // is already present from an earlier call.
                this._monitoredControllers.Add(pluginId, controller);
            }
        }
        
        // With nothing to watch, the timer stays disabled.
        if (!this._monitoredControllers.Any())
        {
            return;
        }
        
        // A due time of 0 runs the first check right away on a thread-pool thread, then once every
        // interval.
        this._timer.Change(0, CheckIntervalMs);
    }

    public void Dispose()
    {
        if (this._disposed)
        {
            return;
        }
            
        this._disposed = true;
        this._timer.Dispose();
    }

    /// <summary>
    /// Any exception is logged and ends this tick, so plugins later in the loop are not checked
    /// until the next tick.
    /// </summary>
    private void OnTimer(object state)
    {
        try
        {
            foreach (Guid pluginId in this._monitoredControllers.Keys)
            {
                this.CheckPluginLicense(pluginId, this._monitoredControllers[pluginId]);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error occurred in check trial plugin license (1652CCB5-C222-4DBE-9E8D-7FFFEDEEF027)");
        }
    }

    /// <summary>
    /// Raises the event only for a temporary key with under 9 days left and no matching event from
    /// the last 9 days: 8 days left raises it, 9 does not.
    /// </summary>
    private void CheckPluginLicense(Guid pluginId, IPluginLicenseController controller)
    {
        PluginLicenseInfo licenseInfo;
        controller.TryGetLicenseInfo(out licenseInfo);

        if (!licenseInfo.IsTemporaryKey)
        {
            return;
        }
            
        if (licenseInfo.TimeLeftInDays >= 9)
        {
            return;
        }

        if (this.IsEventAlreadyRaised(pluginId))
        {
            return;
        }
            
        this.RaiseTrialLicenseExpiringEvent(pluginId, licenseInfo);
    }

    /// <summary>
    /// Reads this server's configured entry by id for its name and address. The expiry date is the
    /// current UTC time plus the days left, so 5 days left gives now + 5 days.
    /// </summary>
    private void RaiseTrialLicenseExpiringEvent(Guid pluginId, PluginLicenseInfo licenseInfo)
    {
        Guid serverId = this._serverInfoProvider.GetServerId();
        SecServer server = this._commonConfigReader
            .GetCommonConfig()
            .GetServer(serverId);

        String serverName = server.Name;
        String serverIp = server.Ip;

        PluginTrialLicenseExpiringEvent expiringEvent = new PluginTrialLicenseExpiringEvent(
            DateTime.UtcNow.AddDays(licenseInfo.TimeLeftInDays),
            pluginId, 
            serverName, 
            serverIp);

        EventInitiator initiator = SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Server);

        CoreEvent coreEvent = CoreEvent.CreateSystemEvent(
            expiringEvent, 
            initiator, 
            EventCategories.None);
            
        this._eventDistributor.DistributeCoreEvent(coreEvent);
    }

    /// <summary>
    /// Returns true when the archive query finds at least one matching event; the returned list
    /// itself is not used.
    /// </summary>
    private Boolean IsEventAlreadyRaised(Guid pluginId)
    {
        IArchiveQueryService archive = this._serverInfoProvider.GetStatusSnapshot();

        FindSpecialEventsOptions options = this.CreateFindOptions(pluginId);

        List<IArchiveEvent> events;
        Int32 count = archive.FindSpecialEvents(options, out events);

        if (count == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds a query for events of the expiring-event type, in any category and on no channel,
    /// whose field 1 equals the plugin id. It covers the 9 days up to now, the same span as the day
    /// threshold in CheckPluginLicense.
    /// </summary>
    private FindSpecialEventsOptions CreateFindOptions(Guid pluginId)
    {
        SelectedItemsStrict<Guid> channels = SelectedItemsStrict<Guid>.CreateStrictNothing();

        Guid eventTypeId = typeof(PluginTrialLicenseExpiringEvent).GUID;

        SelectedItems<EventCategories> categories = SelectedItems<EventCategories>.CreateAll();

        RawQueryOptions rawQueryOptions = new RawQueryOptions();

        Int32 fieldIndex = 1;

        SelectedItems<Guid> pluginIds = SelectedItems<Guid>.CreateSelective(new List<Guid>() { pluginId });

        RawQueryOptionsHelper.AddComparison(
            rawQueryOptions,
            fieldIndex,
            ArchiveDbDataComparisonTypes.Equal,
            pluginIds);

        DateTime endTime = DateTime.UtcNow;
        TimeSpan period = TimeSpan.FromDays(9);
        DateTime startTime = endTime.Subtract(period);
            
        FindSpecialEventsOptions options = new FindSpecialEventsOptions(
            channels,
            eventTypeId, 
            categories, 
            startTime, 
            endTime, 
            false, 
            0, 
            Int32.MaxValue, 
            String.Empty, 
            ArchiveTypes.Cne, 
            rawQueryOptions, 
            true, 
            null);

        return options;
    }
}
