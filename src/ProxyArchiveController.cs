/*
 * Fetches archive fragment lists for one channel from the proxy server and stores playback
 * parameters. Each GetFragmentsAsync request becomes one step in a single task chain, so requests
 * run one after another. Each request gets its own CancellationTokenSource, kept in a shared list
 * until the step finishes or is cancelled. The callback receives the fetched list, or an empty one
 * when cancelled.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public class ProxyArchiveController : IDeviceArchiveController
{
	private readonly string _serverUrl;
	private readonly ConnectionParameters _conParams;
	private ArchiveSubStreamParameters _archiveSubStreamParameters;
	private Task _fragmentsTask;
	private readonly List<CancellationTokenSource> _tokenSources = new List<CancellationTokenSource>();

	public ProxyArchiveController(string serverUrl, ConnectionParameters conParams)
	{
		this._serverUrl = serverUrl;
		this._conParams = conParams;
	}

	/// <summary>
	/// Every exception, including a thread abort, is logged and becomes a null result, which
	/// GetFragmentsAsync passes to the callback unchanged.
	/// </summary>
	private List<ArchiveFragment> GetArchiveFragmentsProxy(ConnectionParameters conParams, DateTime startTime, DateTime endTime)
	{
		try
		{
			var authInfo = AuthInfo.GetCurrent();
			using (var proxyRemoteLocator = new ServerConnection(
				new ProxyDeviceArchiveFragmentsRequest(
					new ServerUrls(this._serverUrl),
					conParams.Id,
					authInfo,
					startTime,
					endTime,
					false)))
			{
				return (List<ArchiveFragment>)proxyRemoteLocator.ReceiveObject();
			}
		}
		catch (System.Threading.ThreadAbortException ex)
		{
			LogHost.LogDebugException(ex, "proxy GetArchiveFragments");
		}
		catch (Exception ex)
		{
			LogHost.LogDebugException(ex, "proxy GetArchiveFragments");
		}
		return null;
	}

	public CancellationTokenSource GetFragmentsAsync(DateTime startTime, DateTime endTime, AsyncGetFragmentsResult resultCallback)
	{
		var tokenSource = new CancellationTokenSource();
		var action = new Action(delegate
		{
			try
			{
				// If the callback throws, the error is logged and the fetch repeats until it
				// succeeds or the token is cancelled. A cancellation seen before a fetch ends in a
				// callback with an empty list.
				while (!tokenSource.IsCancellationRequested)
				{
					try
					{
						var list = this.GetArchiveFragmentsProxy(this._conParams, startTime, endTime);
						resultCallback(startTime, endTime, list);
						return;
					}
					catch (Exception ex)
					{
						LogHost.LogException(ex, "Ошибка при получении или обработке фрагментов");
					}
				}
				resultCallback(startTime, endTime, new List<ArchiveFragment>(0));
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "Ошибка при обработке фрагментов");
			}
			finally
			{
				// Removal under the lock keeps the pending count accurate for later calls; after a
				// Clear, the removal finds nothing.
				lock (this._tokenSources)
				{
					this._tokenSources.Remove(tokenSource);
				}
			}
		});
		// Continuations chain on the previous request: a cancelled request still gets its callback
		// with an empty list.
		var onTaskCanceled = new Action<Task>(a =>
		{
			if (tokenSource.IsCancellationRequested)
			{
				lock (this._tokenSources)
				{
					this._tokenSources.Remove(tokenSource);
				}
				resultCallback(startTime, endTime, new List<ArchiveFragment>(0));
				return;
			}
			action();
		});
		if (this._fragmentsTask == null)
		{
			// The first request starts a long-running task, and later requests are appended with
			// ContinueWith.
			this._fragmentsTask = new Task(action, TaskCreationOptions.LongRunning);
			this._tokenSources.Add(tokenSource);
			this._fragmentsTask.Start();
		}
		else
		{
			var cancel = false;
			lock (this._tokenSources)
			{
				// With more than three pending requests, all are cancelled and cleared, and the
				// caller waits up to one minute (60000 ms) for the last queued task before throwing.
				if (this._tokenSources.Count > 3)
				{
					cancel = true;
					foreach (var cancellationTokenSource in this._tokenSources)
					{
						cancellationTokenSource.Cancel();
					}
					this._tokenSources.Clear();
				}
				// Example: with four tokens pending, a fifth call cancels and clears all four,
				// then adds its own, leaving one.
				this._tokenSources.Add(tokenSource);
			}
			if (cancel && !this._fragmentsTask.Wait((int)TimeSpan.FromMinutes(1.0).TotalMilliseconds))
			{
				throw new TimeoutException("Не удалось дождаться завершения предыдущих задач на получение фрагментов");
			}
			// A queued step whose token was cancelled skips the fetch in onTaskCanceled.
			this._fragmentsTask = this._fragmentsTask.ContinueWith(onTaskCanceled);
		}
		return tokenSource;
	}

	public void SetPlayParameters(DateTime startTime, DvrSearchMode dvrSearchMode, bool? forward, double speed)
	{
		this._archiveSubStreamParameters = new ArchiveSubStreamParameters(startTime, dvrSearchMode, forward, speed);
	}

	public ArchiveSubStreamParameters GetPlayParameters()
	{
		return this._archiveSubStreamParameters;
	}

}
