/// <summary>
/// Fetches the merged disabled-features summary from the local server over HTTP and caches it until
/// the server configuration changes. GetDisabledFeaturesInfo uses double-checked locking: the
/// volatile flag allows a lock-free read, and the second check under _syncRoot stops concurrent
/// callers from sending duplicate requests. The change handler clears the flag under the same lock,
/// so the next call fetches again. RequestFeaturesInfo turns a failed status, a five-second timeout
/// or any other exception into a null result and logs it through the flood limiter. The caller then
/// throws, leaving the cache invalid so that a later call retries.
/// </summary>
public class MultiServerFeaturesInfoProvider : Gardalor.IService, IFeatureStatusProvider {
    private const int NetworkTimeoutMs = 5000;
    private const int FloodIntervalMs = 10000;
    private const string LogTopic = "Updating features info";

    private readonly Gardalor.Config.ICommonConfigReader _commonConfigReader;
    private readonly Gardalor.ConfigProviding.ISingleServerConfigReader _singleServerConfigReader;
    private DisabledFeaturesInfo _cachedInfo;
    private volatile bool _isCacheValid;
    private readonly object _syncRoot = new object();

    private readonly FloodLimiter _floodLimiter = new FloodLimiter(
        "MultiServerFeaturesInfoProvider",
        FloodIntervalMs,
        false
    );

    public MultiServerFeaturesInfoProvider(
        Gardalor.Config.ICommonConfigReader commonConfigReader,
        Gardalor.ConfigProviding.ISingleServerConfigReader singleServerConfigReader
    ) {
        _commonConfigReader = commonConfigReader;
        _singleServerConfigReader = singleServerConfigReader;

        _commonConfigReader.ConfigOnServerChanged += OnConfigOnServerChanged;
    }

    public DisabledFeaturesInfo GetDisabledFeaturesInfo() {
        if (_isCacheValid)
            return _cachedInfo;

        lock (_syncRoot) {
            if (_isCacheValid)
                return _cachedInfo;

            var info = RequestFeaturesInfo();
            if (info == null) {
                var message = "Can't update multi servers features infos.";
                _floodLimiter.LogWarning(LogTopic, message, false);
                throw new Gardalor.GardalorException(message);
            }

            // The info is stored before the volatile flag is set, so a lock-free reader that sees
            // true also sees the new value.
            _cachedInfo = info;
            _isCacheValid = true;
            return _cachedInfo;
        }
    }

    private DisabledFeaturesInfo RequestFeaturesInfo() {
        DisabledFeaturesSummary info = null;
        try {
            var httpClient = new AnalyticsHttpClient();
            var serverUrl =
                NetworkHelper.
                    BuildHttpUrl(_singleServerConfigReader.GetPortSettings().ServerPort);

            var requestUrl = string.Format("{0}/multiserverfeaturesinfo", serverUrl);

            var response = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError);
            string responseBody = string.Empty;

            // Blocking on a pool-thread task keeps the synchronous caller from depending on a
            // captured context. GetResult rethrows the original exception instead of an
            // AggregateException, which is why the catches below see TaskCanceledException
            // directly.
            System.Threading.Tasks.Task.Run(async () =>
            {
                // The token covers only GetAsync, because the source is disposed before the body
                // is read.
                using (var cts = new System.Threading.CancellationTokenSource(NetworkTimeoutMs))
                    response =
                        await httpClient.
                            GetAsync(requestUrl, cts.Token);

                responseBody = await response.Content.ReadAsStringAsync();
            }).GetAwaiter().GetResult();

            // The response body is logged as the reason, and the null result makes the caller
            // throw.
            if (!response.IsSuccessStatusCode) {
                var message =
                    string.Format(
                        "Error while receiving multiserver features info from EXK. Reason: {0}. (6E9EA460-A22D-4C38-B8A5-85A15DB4F587)",
                        responseBody
                    );

                _floodLimiter.LogWarning(LogTopic, message, false);

                return info;
            }

            info = ArgumentDeserializer.Deserialize<DisabledFeaturesSummary>(responseBody);
            return info;
        } catch (System.Threading.Tasks.TaskCanceledException) {
            var message =
                string.Format(
                    "Network timeout expired ({0} ms). (9C4D9951-6972-403B-A5D3-7A36A4E22360)",
                    NetworkTimeoutMs
                );
            _floodLimiter.LogWarning(LogTopic, message, false);
        } catch (System.Exception ex) {
            var message =
                "Error while receiving multiserver features info from EXK. (EDADD553-9218-412A-AC79-E845CE2197F0)";

            _floodLimiter.LogException(LogTopic, ex, message, false);
        }
        return info;
    }

    private void OnConfigOnServerChanged() {
        // Taking the lock makes an invalidation that arrives during a fetch wait, then clear the
        // flag that fetch just set, so the next call fetches again.
        lock (_syncRoot)
            _isCacheValid = false;
    }

}
