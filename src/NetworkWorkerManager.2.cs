/*
 * Process-wide registry of running client connection workers keyed by request id, reached through
 * a lazily created singleton. Starting a worker builds it, hooks its shutdown event, stops and
 * replaces any worker already under the same id, registers it, and only then starts it. Workers
 * leave the registry when they raise WorkerShutdown or when RemoveWorker or StopAllWorkers asks
 * them to stop. All dictionary access happens under a lock on the dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Gardalor;
using Gardalor.Config;
using Gardalor.Util;

/// <summary>
/// Операции с сетью (запуск/остановка network)
/// </summary>
public class NetworkWorkerManager
{
    private readonly Dictionary<Guid, ClientConnectionWorker> _workers =
        new Dictionary<Guid, ClientConnectionWorker>();

    /// <summary>
    /// ExecutionAndPublication ensures only one instance is created even when several threads read
    /// Instance at once.
    /// </summary>
    private static readonly Lazy<NetworkWorkerManager> _instance =
        new Lazy<NetworkWorkerManager>(
            () => { return new NetworkWorkerManager(); },
            LazyThreadSafetyMode.ExecutionAndPublication
        );

    public static NetworkWorkerManager Instance
    {
        get { return _instance.Value; }
    }

    /// <summary>
    /// Start network worker.
    /// </summary>
    /// <param name="antiFlooder">
    /// filter Limits the number of connections with same IP that could be in simultaneously working state on the event.
    /// The number could be 0 if there is no any filtering.
    /// </param>
    public ClientConnectionWorker StartNetworkWorker(
        string serverName,
        ClientSession context,
        IRequestProcessor requestProcessorsFactory,
        FloodGuard antiFlooder,
        IAuthorizator authorizator,
        SecuritySettings securitySettings,
        IQueryParameterMatcher externalProxyConnectionParametersChecker,
        IFeatureStatusService multiServerDisabledFeaturesInfoProvider,
        string responseHtmlTemplate
    )
    {
        // A client may supply its own RequestId in the query string, so a new connection can
        // replace the worker of an earlier one. XmlConvert.ToGuid throws a FormatException if the
        // value is not a valid GUID.
        var s = context.Request.QueryString["RequestId"];
        var requestId = Guid.NewGuid();
        if (!string.IsNullOrEmpty(s))
        {
            requestId = XmlConvert.ToGuid(s);
        }

        if (requestProcessorsFactory == null)
        {
            throw new GardalorException("Requering handler factory was not set before the server's Network starts.");
        }

        var netEventsWorker = new ClientConnectionWorker(
            requestId,
            context,
            serverName,
            requestProcessorsFactory,
            antiFlooder,
            authorizator,
            securitySettings,
            externalProxyConnectionParametersChecker,
            multiServerDisabledFeaturesInfoProvider
        )
        {
            AppServerInfo = responseHtmlTemplate
        };

        netEventsWorker.WorkerShutdown += OnWorkerShutdown;

        lock (_workers)
        {
            if (_workers.ContainsKey(requestId))
            {
                var oldNetworkWorker = _workers[requestId];
                // Unsubscribing before stopping keeps the old worker's shutdown from running
                // OnWorkerShutdown. That handler's removal by Id could otherwise drop the new
                // worker stored under the same key.
                oldNetworkWorker.WorkerShutdown -= OnWorkerShutdown;
                oldNetworkWorker.RequestStop();
                _workers.Remove(requestId);
            }

            _workers.Add(requestId, netEventsWorker);
        }

        // Start runs after registration and outside the lock, so a worker that shuts down straight
        // away still finds its entry to remove.
        netEventsWorker.Start();
        return netEventsWorker;
    }

    public ClientConnectionWorker FindWorker(Guid requestId)
    {
        lock (_workers)
        {
            return _workers.ContainsKey(requestId) ? _workers[requestId] : null;
        }
    }

    public Dictionary<Guid, ClientConnectionWorker> GetAllWorkers()
    {
        lock (_workers)
        {
            // Returns a copy, so callers can enumerate it without holding the lock while workers
            // are added or removed.
            return new Dictionary<Guid, ClientConnectionWorker>(_workers);
        }
    }

    /// <summary>
    /// Удаляет элемент из списка запущенных.
    /// </summary>
    public void RemoveWorker(ClientConnectionWorker worker)
    {
        lock (_workers)
        {
            worker.RequestStop();
            _workers.Remove(worker.Id);
        }
    }

    public void StopAllWorkers()
    {
        lock (_workers)
        {
            foreach (var networkWorker in _workers.Values)
            {
                networkWorker.RequestStop();
            }

            _workers.Clear();
        }
    }

    private void OnWorkerShutdown(object sender, System.EventArgs e)
    {
        var worker = (ClientConnectionWorker) sender;
        lock (_workers)
        {
            worker.WorkerShutdown -= OnWorkerShutdown;
            _workers.Remove(worker.Id);
        }
    }
}
