/*
 * Keeps a map of archive server info keyed by server id, drawn from one of two sources. Start
 * launches a background loop that repeats with a 15-second pause. Each pass asks the main server
 * whether it supports a single archive-info request, and if so stores the whole returned map under
 * a lock. GetArchiveServers hands out a copy of that map when one is held, otherwise the map
 * gathered per server by an auto collector built on ServerInfoReceiver. Reset cancels the loop and
 * disposes the collector, and Start calls it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.DynamicDataCollecting;

/// <summary>
/// Archive Server Info Collector
/// </summary>
internal class ArchiveServerInfoCollector : IService, IArchiveObserver
{
    /// <summary>
    /// 120000 ms is two minutes, the window passed to the timestamp check that decides when the
    /// support probe is sent again.
    /// </summary>
    private const int _2MinutesInMs = 120000;

    private IDynamicDataCollector<ArchiveServerInfo> _serversArchiveInfoCollector;
    private IArchiveInfoRequestCreator _archiveInfoRequestCreator;

    private CancellationTokenSource _cancellationTokenSource;
    private Dictionary<Guid, ArchiveServerInfo> _archiveServerInfo;
    private DateTime _archiveServerInfoLastUpdateTimeUtc = DateTime.MinValue;
    /// <summary>
    /// Cached result of the last support probe, returned while the two-minute window has not
    /// expired.
    /// </summary>
    private bool _isArchiveServerInfoRequestSupported;

    private readonly object _lockRequestSupport = new object();

    /// <summary>
    /// Initialize
    /// </summary>
    /// <param name="observerId"></param>
    /// <param name="commonConfigGetter"></param>
    /// <param name="archiveInfoRequestCreator"></param>
    public void Start(
        Guid observerId, Func<CommonConfig> commonConfigGetter, IArchiveInfoRequestCreator archiveInfoRequestCreator)
    {
        // Calling Reset first lets Start be called again: the previous loop is cancelled and the
        // previous collector disposed before new ones replace them.
        Reset();

        _cancellationTokenSource = new CancellationTokenSource();
        _archiveInfoRequestCreator = archiveInfoRequestCreator;

        var dataRuceiver = new ServerInfoReceiver(observerId, commonConfigGetter);
        _serversArchiveInfoCollector = new DynamicDataAutoCollector<ArchiveServerInfo>(dataRuceiver, 15000);

        // The token is both passed to Task.Run and polled inside the loop, so cancelling it ends
        // the loop at its next check or during its delay.
        Task.Run(ChekRequestSupport, _cancellationTokenSource.Token);
    }

    /// <summary>
    /// Stop
    /// </summary>
    public void Reset()
    {
        // Setting the collector to null makes GetArchiveServers fall back to an empty collector
        // when no stored map exists.
        _cancellationTokenSource?.Cancel();
        _serversArchiveInfoCollector?.Dispose();
        _serversArchiveInfoCollector = null;
    }

    /// <summary>
    /// Current Archive Server info map
    /// </summary>
    /// <returns></returns>
    public Dictionary<Guid, ArchiveServerInfo> GetArchiveServers()
    {
        // The lock is shared with the writers in CheckArchiveInfoRequestSupport, so a reader sees
        // either the old map or the new one, never a half-set field.
        lock (_lockRequestSupport)
        {
            if (_archiveServerInfo != null)
                return _archiveServerInfo.ToDictionary(archiveServerInfo => archiveServerInfo.Key,
                    archiveServerInfo => archiveServerInfo.Value);
        }

        // Reached when the request is unsupported or the last request failed, since both leave the
        // stored map null.
        return (_serversArchiveInfoCollector ?? new EmptyDataCollector<ArchiveServerInfo>())
            .CollectedDataMap();
    }

    #region private

    private async Task ChekRequestSupport()
    {
        try
        {
            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                // LongRunning hints that the scheduler should run the blocking server requests on
                // their own thread instead of a pool thread.
                var checkSupportTask = new Task(CheckArchiveInfoRequestSupport, _cancellationTokenSource.Token,
                    TaskCreationOptions.LongRunning);
                checkSupportTask.Start();
                await checkSupportTask;

                // On cancellation the delay throws OperationCanceledException, which the empty
                // catch turns into a quiet exit. Any other exception is logged, and the loop stops
                // until Start is called again.
                await Task.Delay(15 * 1000, _cancellationTokenSource.Token).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "Error surveying the main server on archive information.");
        }
    }

    private void CheckArchiveInfoRequestSupport()
    {
        GetArchiveInfoRequest archiveInfoRequest = _archiveInfoRequestCreator.CreateRequest();

        if (IsArchiveServerInfoRequestSupported(archiveInfoRequest))
        {
            Dictionary<Guid, ArchiveServerInfo> archiveServerInfo = null;
            try
            {
                // Any failure, or a null reply, leaves the map null, so readers fall back to the
                // per-server collector.
                archiveServerInfo = (Dictionary<Guid, ArchiveServerInfo>)ServerConnection.SendRequest(archiveInfoRequest);
            }
            catch
            {
            }
            lock (_lockRequestSupport)
                _archiveServerInfo = archiveServerInfo;
        }
        else
        {
            lock (_lockRequestSupport)
                _archiveServerInfo = null;
        }
    }

    private bool IsArchiveServerInfoRequestSupported(GetArchiveInfoRequest archiveInfoRequest)
    {
        // Without server URLs no probe is sent, and the caller clears the stored map.
        if (ServerUrlsExtensions.IsUrlsNullOrEmpty(archiveInfoRequest.ServerUrls))
            return false;

        // When the helper returns false, the cached flag is returned with no network call. Only a
        // true result triggers a fresh ServerInfoRequest.
        if (!DateTimeExtensions2.ResetDateIfExpired(DateTime.UtcNow, ref _archiveServerInfoLastUpdateTimeUtc, _2MinutesInMs))
            return _isArchiveServerInfoRequestSupported;

        var serverInfoRequest = new ServerInfoRequest(archiveInfoRequest.ServerUrls);
        try
        {
            var serverInfoEx = (ServerInfoEx)ServerConnection.SendRequest(serverInfoRequest);
            // A null reply counts as unsupported, and so does an exception below.
            _isArchiveServerInfoRequestSupported = serverInfoEx != null && serverInfoEx.IsArchiveServerInfoRequestSupported;
        }
        catch (Exception)
        {
            _isArchiveServerInfoRequestSupported = false;
        }

        return _isArchiveServerInfoRequestSupported;
    }

    #endregion
}
