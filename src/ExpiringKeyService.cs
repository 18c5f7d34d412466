/*
 * Tracks string keys and drops each one once an HTTP check on it succeeds. RegisterKey starts a
 * repeating timer per key and stores it in the shared dictionary under a lock. Each tick runs
 * CheckAndRemoveAsync, which GETs the key's status address. A 200 reply launches RemoveKeyAsync,
 * which removes and disposes the timer and raises keyExpired.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;

using Gardalor;
using Gardalor.Util;
using Gardalor.Util.TaskUtility;

using log4net;

public class ExpiringKeyService : IService, IKeyRegistry
{
    /// <summary>
    /// 600000 ms gives each key one check every ten minutes.
    /// </summary>
    private const int CheckIntervalMilliseconds = 600000;
    public event Action<string> keyExpired;
    private readonly ConcurrentDictionary<string, Timer> timers = new ConcurrentDictionary<string, Timer>();
    private readonly object syncRoot = new object();

    public void RegisterKey(string key)
    {
        lock (syncRoot)
        {
            // A key that already has a timer is ignored, so re-registering never adds a second
            // timer.
            if (timers.ContainsKey(key))
            {
                return;
            }
            var timer = new Timer(CheckIntervalMilliseconds)
            {
                Enabled = true,
                AutoReset = true,
            };
            timer.Elapsed += async delegate
            {
                await CheckAndRemoveAsync(key);
            };
            timers[key] = timer;
        }
    }

    public bool IsKeyRegistered(string key)
    {
        lock (syncRoot)
        {
            return timers.ContainsKey(key);
        }
    }

    private async Task CheckAndRemoveAsync(string key)
    {
        try
        {
            if (await IsServiceOnlineAsync(key))
            {
                TaskLauncher.LaunchTask(() => RemoveKeyAsync(key), "Exception during task execution");
            }
        }
        catch (Exception)
        {
        }
    }

    private Task RemoveKeyAsync(string key)
    {
        Timer timer;
        // The entry is removed before keyExpired fires, so handlers see the key as no longer
        // registered.
        timers.TryRemove(key, out timer);
        timer.Dispose();
        keyExpired?.Invoke(key);
        return Task.CompletedTask;
    }

    private async Task<bool> IsServiceOnlineAsync(string key)
    {
        var url = UrlHelper.CombineUrl(key, "status");
        // Only HTTP 200 counts; any other status keeps the key.
        return (await new WebRequestClient().GetAsync(url)).StatusCode == System.Net.HttpStatusCode.OK;
    }
}
