/*
 * Process-wide registry of running network workers keyed by Guid, created lazily once. Starting a
 * worker takes its id from the RequestId header or generates a new one, replaces any worker
 * already under that id, registers the new worker and then starts it. Workers remove themselves
 * from the registry through their Finished event. Every access to the dictionary goes through a
 * lock on it.
 */
using CommonTools;
using Localization;
using log4net;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

public class NetworkWorkerManager
{
    private static readonly Lazy<NetworkWorkerManager> _instance = new Lazy<NetworkWorkerManager>(() => new NetworkWorkerManager(), LazyThreadSafetyMode.ExecutionAndPublication);
    private readonly Dictionary<Guid, NetworkWorker> _networkWorkers = new Dictionary<Guid, NetworkWorker>();

    public static NetworkWorkerManager Instance
    {
        get
        {
            return _instance.Value;
        }
    }

    public NetworkWorker StartNetworkWorker(string serverName, ServerContextBase context, IEntityResolver requestProcessorsFactory, IAntiFlooder antiFlooder, Gardalor.Config.IAuthorizator authorizator, SecuritySettings securitySettings, ExternalProxyParametersChecker externalProxyConnectionParametersChecker, IMultiServerDisabledFeaturesInfoProvider multiServerDisabledFeaturesInfoProvider, string responseHtmlTemplate)
    {
        // A RequestId header that is present must be Guid text, because XmlConvert.ToGuid throws
        // FormatException otherwise; a missing or empty header gets a fresh Guid.
        string header = context.Request.Headers["RequestId"];
        Guid id = Guid.NewGuid();
        if (!string.IsNullOrEmpty(header))
        {
            id = XmlConvert.ToGuid(header);
        }
        if (requestProcessorsFactory == null)
        {
            throw new Gardalor.GardalorException("Requering handler factory was not set before the server's Network starts.");
        }
        NetworkWorker networkWorker = new NetworkWorker(id, context, serverName, requestProcessorsFactory, antiFlooder, authorizator, securitySettings, externalProxyConnectionParametersChecker, multiServerDisabledFeaturesInfoProvider)
        {
            ResponseHtmlTemplate = responseHtmlTemplate
        };
        // Subscribed before the worker is registered or started, so its finish is not missed.
        networkWorker.Finished += new EventHandler(OnNetworkWorkerFinished);
        lock (_networkWorkers)
        {
            if (_networkWorkers.ContainsKey(id))
            {
                NetworkWorker duplicateWorker = _networkWorkers[id];
                // Unsubscribing before Stop keeps a Finished event from the old worker away from
                // the handler. The handler removes by id and would otherwise drop the new worker
                // stored under the same id.
                duplicateWorker.Finished -= new EventHandler(OnNetworkWorkerFinished);
                duplicateWorker.Stop();
                _networkWorkers.Remove(id);
            }
            _networkWorkers.Add(id, networkWorker);
        }

        // Start runs outside the lock, after the worker can already be found through
        // GetNetworkWorker.
        networkWorker.Start();
        return networkWorker;
    }

    public NetworkWorker GetNetworkWorker(Guid id)
    {
        lock (_networkWorkers)
        {
            if (_networkWorkers.ContainsKey(id))
            {
                return _networkWorkers[id];
            }
            return null;
        }
    }

    public Dictionary<Guid, NetworkWorker> GetAllNetworkWorkers()
    {
        lock (_networkWorkers)
        {
            // Returns a snapshot copy so callers can enumerate it without holding the lock.
            return new Dictionary<Guid, NetworkWorker>(_networkWorkers);
        }
    }

    public void RemoveNetworkWorker(NetworkWorker networkWorker)
    {
        lock (_networkWorkers)
        {
            // Unlike the duplicate path, the Finished handler stays attached here; its later
            // Remove of a missing key just returns false.
            networkWorker.Stop();
            _networkWorkers.Remove(networkWorker.Id);
        }
    }

    public void RemoveAllNetworkWorkers()
    {
        lock (_networkWorkers)
        {
            foreach (NetworkWorker networkWorker in _networkWorkers.Values)
            {
                networkWorker.Stop();
            }
            _networkWorkers.Clear();
        }
    }

    private void OnNetworkWorkerFinished(object sender, EventArgs e)
    {
        NetworkWorker networkWorker = (NetworkWorker)sender;
        lock (_networkWorkers)
        {
            networkWorker.Finished -= new EventHandler(OnNetworkWorkerFinished);
            _networkWorkers.Remove(networkWorker.Id);
        }
    }
}
