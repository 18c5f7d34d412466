/*
 * Fetches a DisabledFeatures2 set from the local server over HTTP and caches it until the common
 * config raises a change-on-server event. GetDisabledFeaturesInfo returns the cache while a
 * volatile flag is set. Otherwise it refetches under a lock, checking the flag again so only one
 * waiting thread fetches. FetchFeaturesInfo logs failures through a throttled logger and returns
 * null. The caller turns that null into a GardalorException and leaves the flag cleared, so the
 * next call tries again.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
public class MultiServerFeaturesInfoProvider : IService, IFeatureStatusService
{
	private const int RequestTimeoutMs = 5000;

	private const int LogThrottleIntervalMs = 10000;

	private const string LogKey = "Updating features info";

	private readonly ICommonConfigReader _commonConfigReader;

	private readonly ISingleServerConfigReader _singleServerConfigReader;

	private DisabledFeatures2 _cachedFeaturesInfo;

	private volatile bool _isFeaturesInfoActual;

	private readonly object _syncRoot = new object();

	private readonly ThrottledLogger _logger = new ThrottledLogger("MultiServerFeaturesInfoProvider", 10000, false);

	public MultiServerFeaturesInfoProvider(ICommonConfigReader commonConfigReader, ISingleServerConfigReader singleServerConfigReader)
	{
		_commonConfigReader = commonConfigReader;
		_singleServerConfigReader = singleServerConfigReader;
		// The handler only clears the flag, and the refetch happens on the next read. Taking the
		// lock makes an event raised during a fetch wait until that fetch ends. The flag is then
		// cleared after the new result is stored, so that result is fetched again rather than
		// kept.
		_commonConfigReader.ConfigOnServerChanged += delegate
		{
			lock (_syncRoot)
			{
				_isFeaturesInfoActual = false;
			}
		};
	}

	public DisabledFeatures2 GetDisabledFeaturesInfo()
	{
		// This lock-free path relies on the cache being written before the flag is set.
		if (_isFeaturesInfoActual)
		{
			return _cachedFeaturesInfo;
		}
		lock (_syncRoot)
		{
			// Another thread may have finished a fetch while this one waited for the lock.
			if (_isFeaturesInfoActual)
			{
				return _cachedFeaturesInfo;
			}
			DisabledFeatures2 featuresInfo = FetchFeaturesInfo();
			if (featuresInfo == null)
			{
				string message = "Can't update multi servers features infos.";
				_logger.LogInfoThrottled("Updating features info", message, false);
				throw new GardalorException(message);
			}
			_cachedFeaturesInfo = featuresInfo;
			_isFeaturesInfoActual = true;
			return _cachedFeaturesInfo;
		}
	}

	private DisabledFeatures2 FetchFeaturesInfo()
	{
		DisabledFeatures result = null;
		try
		{
			WebRequestClient client = new WebRequestClient();
			string baseUrl = HttpHelper.BuildHttpUrl(_singleServerConfigReader.GetPortSettings().ServerPort);
			string url = baseUrl + "/multiserverfeaturesinfo";
			HttpResponseMessage response = new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError);
			string body = string.Empty;
			// The 5000 ms token covers only the request call and not the body read. Blocking on
			// Task.Run turns the async calls into a synchronous result for the caller.
			Task.Run(async delegate
			{
				using (CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(5000))
				{
					response = await client._kR71TL3GO1vyRpLqnenktvaUXT(url, cancellationTokenSource.Token);
				}
				body = await response.Content.ReadAsStringAsync();
			}).GetAwaiter().GetResult();
			// A non-success status returns null and logs the response body. A success body is
			// deserialized as DisabledFeatures.
			if (!response.IsSuccessStatusCode)
			{
				_logger.LogInfoThrottled("Updating features info", "Error while receiving multiserver features info from EXK. Reason: " + body + ". (6E9EA460-A22D-4C38-B8A5-85A15DB4F587)", false);
				return result;
			}
			result = JsonHelper.DeserializeJson<DisabledFeatures>(body);
		}
		catch (TaskCanceledException)
		{
			_logger.LogInfoThrottled("Updating features info", string.Format("Network timeout expired ({0} ms). (9C4D9951-6972-403B-A5D3-7A36A4E22360)", 5000), false);
		}
		catch (System.Exception exception)
		{
			_logger.LogExceptionThrottled("Updating features info", exception, "Error while receiving multiserver features info from EXK. (EDADD553-9218-412A-AC79-E845CE2197F0)", false);
		}
		return result;
	}
}
