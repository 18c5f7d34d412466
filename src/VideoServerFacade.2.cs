/*
 * Gives static access to server queries and commands by forwarding them to one
 * IVideoServerProvider stored by SetProvider. Most members call the provider directly, so they
 * throw NullReferenceException while none is set. IsProviderAvailable, IsReplicationServer,
 * IsVideoAnalystLicensed, GetReplicationInfo, WhiteSaverRecording, GetHealthInfo, SyncRoot,
 * ServerContext and GetServerRealtimeCameraChannels check for null first. Instead of throwing,
 * they return false, null, an empty list or a new object. SetProvider must therefore run before
 * any of the unguarded members is used.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Services;


[Obsolete("Используйте сервис IVideoServerProvider (при необходимости добавляйте туда функции)")]
public static class VideoServerFacade
{
    private static IVideoServerProvider _context;

    /// <summary>
    /// Replaces the provider for all later calls without taking a lock. Passing null sends the
    /// guarded members back to their fallback values.
    /// </summary>
    public static void SetProvider(IVideoServerProvider context)
    {
        _context = context;
    }

    public static bool IsProviderAvailable 
    { 
        get
        {
            return _context != null;
        } 
    }

    /// <summary>
    /// Members marked Obsolete still forward to the provider like the rest. The attribute only
    /// makes the compiler warn at call sites.
    /// </summary>
    [Obsolete("Используйте сервис IVideoServerProvider.GetServerSettings()")]
    public static ServerSettings ServerSettings => _context.ServerSettings;

    [Obsolete("Используйте сервис IVideoServerProvider.GetArchiveReader()")]
    public static IArchiveReader GetArchiveReader()
    {
        return _context.GetLegacyArchiveReader();
    }

    [Obsolete("Используйте сервис IVideoServerProvider.ApplyServerSettings()")]
    public static void SetNewServerSettings(ServerSettings settings)
    {
        _context.SetNewServerSettings(settings);
    }

    [Obsolete("Используйте сервис IVideoServerProvider.GetServerId()")]
    public static Guid ServerId => _context.ServerId;
    
    [Obsolete("Используйте сервис IVideoServerProvider.GetServerNetworkSettings()")]
    public static ActivationContext ServerNetworkSettings => _context.LegacyNetworkSettings;

    [Obsolete("Используйте сервис IVideoServerProvider.GetServerState()")]
    public static ServerStates ServerState => _context.ServerState;

    /// <summary>
    /// Reports whether the provider's startup has completed, through IsStartupComplete. Unlike
    /// IsProviderAvailable, it throws when no provider is set.
    /// </summary>
    public static bool IsServerInitialized => _context.IsStartupComplete();

    public static string ServerDescription => _context.ServerDisplayName;
    
    public static string ServerHostName => _context.ServerHostName;

    public static IncorrectConfigProblem ConfigProblem => _context.ConfigProblem;

    public static SubSystemStates ReportedState => _context.SubSystemStates;

    public static ServerProblems CurrentServerProblems => _context.ServerIssues;

    public static DateTime ServerStartTime => _context.StartupTime;

    public static void Initialize()
    {
        _context.Initialize();
    }

    public static bool IsServerStopped()
    { 
        return _context.IsServerStopped(); 
    }

    public static void Stop()
    {
        _context.Stop();
    }

    public static ServerStateSaveable LoadServerState(ServerStateAccess accessId)
    {
        return _context.GetServerStateSaveable(accessId);
    }

    public static void ReloadConfiguration()
    {
        _context.ReloadConfiguration();
    }

    [Obsolete("Используйте сервис IVideoServerProvider.GetTotalLicParams()")]
    public static LicParams LicenseParameters => _context.LicenseParameters;

    public static List<DriveHardwareSmartInfo> DriveSmartInfos => _context.DriveSmartInfos;
    
    public static bool IsReplicationServer => 
        _context == null ? false : _context.IsReplicationServer;

    public static bool IsVideoAnalystLicensed 
    { 
        get 
        {
            // Without a provider this reports false rather than throwing. With one, it reads
            // VideoAnalystServerLicense from the same LicParams that LicenseParameters exposes.
            if (_context == null)
            {
                return false;
            }

            return _context.LicenseParameters.VideoAnalystServerLicense;
        }
    }

    public static ReplicationInfo GetReplicationInfo()
    {
        return _context?.GetReplicationInfo();
    }

    public static bool WhiteSaverRecording
    {
        get { return _context == null ? false : _context.WhiteSaverRecording; }
        // Without a provider the assignment is dropped and the getter keeps returning false.
        set 
        {
            if (_context == null)
                return;
            _context.WhiteSaverRecording = value;
        }
    }

    public static IConfigWatcher GetHealthInfo()
    {
        return _context?.GetServerStatistics();
    }

    public static object SyncRoot 
    { 
        get
        {
            // Without a provider, each call returns a new object, so no two callers share it. With
            // one, every caller gets the provider's StateLock.
            return _context == null ? new object() : _context.StateLock;
        }
    }

    public static object ServerContext
    {
        get
        {
            return _context?.ServerContext;
        }
    }

    [Obsolete("Используйте сервис ICoreEventsDistributor.DistributeCoreEvent()")]
    public static void DistributeCoreEvent(CoreEvent coreEvent)
    {
        _context.DistributeCoreEvent(coreEvent);
    }

    public static IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel 
    { 
        get 
        {
            return _context.ServerRealTimeSystemEventsChannel; 
        } 
    }

    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId)
    {
        return _context.GetServerRealTimeCameraChannel(channelId);
    }

    /// <summary>
    /// Does the same lookup as the overload above, with num handed to the provider unchanged.
    /// </summary>
    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num)
    {
        return _context.GetServerRealTimeCameraChannel(channelId, num);
    }
	
	/// <summary>
	/// Returns an empty list when no provider is set, otherwise the provider's sequence as given.
	/// </summary>
	internal static IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels()
	{
		if (!IsProviderAvailable)
			return new List<RealTimeCameraChannel>();

		return _context.GetServerRealtimeCameraChannels();
	}

    public static bool HasRealTimeCameraChannel(Guid computerId)
    {
        return _context.HasRealTimeChannel(computerId);
    }
}
