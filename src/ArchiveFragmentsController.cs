/*
 * Fetches archive fragment lists for one device through a proxy server request and delivers them
 * to a caller's callback without blocking the caller. Requests run one after another on a chain of
 * tasks: the first call starts a long-running task, and each later call is appended to the chain
 * with ContinueWith. Each request has a CancellationTokenSource, kept in a shared list until the
 * request finishes. When too many requests pile up, all pending ones are cancelled before the new
 * one is queued. The controller also stores the current archive playback parameters for callers to
 * read back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Контроллер архива устройства
/// </summary>
public class ArchiveFragmentsController : IDeviceArchiveController
{
    private readonly ServerUrls _serverUrls;
    private readonly ConnectionParameters _conParams;
    /// <summary>
    /// Null until SetPlayParameters is first called; GetPlayParameters returns whatever was stored
    /// last.
    /// </summary>
    private ArchiveSubStreamParameters _archiveSubStreamParameters;
    /// <summary>
    /// Tail of the chain of fragment requests: each new request is appended with ContinueWith, so
    /// requests run one at a time in call order.
    /// </summary>
    private Task _taskGetFragments;
    /// <summary>
    /// Sources of requests that have not finished yet. Access is locked because each request
    /// removes its own source from a pool thread.
    /// </summary>
    private readonly List<CancellationTokenSource> _cancellationTokenSources = new List<CancellationTokenSource>();

    public ArchiveFragmentsController(ServerUrls serverUrls, ConnectionParameters conParams)
    {
        _serverUrls = serverUrls;
        _conParams = conParams;
    }

    /// <summary>
    /// Returns null on any failure, including a reply that is not a fragment list, because the cast
    /// is inside the try; callbacks can therefore receive null fragments.
    /// </summary>
    private List<ArchiveFragment> GetArchiveFragmentsProxy(ConnectionParameters conParams, DateTime startTime, DateTime endTime)
    {
        try
        {
            var authInfo = AuthInfo.GetCurrent();
            // Uses the current global AuthInfo and only the Id from conParams, together with the
            // requested time range.
            using (var client = new ServerConnection(new ProxyDeviceArchiveFragmentsRequest(_serverUrls, conParams.Id, authInfo, startTime, endTime, false)))
            {
                return (List<ArchiveFragment>)client.ReceiveObject();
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

    public CancellationTokenSource GetFragmentsAsync(DateTime startTime, DateTime endTime,
        AsyncGetFragmentsResult resultCallback)
    {
        var cancellationTokenSource = new CancellationTokenSource();

        // A successful fetch goes to the callback once and the action returns. Only an exception
        // thrown from the callback leads to another fetch. Once cancellation is seen, the callback
        // gets an empty list instead.
        Action processRequest = () =>
        {
            try
            {
                while (!cancellationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        var fragments = GetArchiveFragmentsProxy(_conParams, startTime, endTime);
                        resultCallback(startTime, endTime, fragments);
                        return;
                    }
                    catch (Exception e)
                    {
                        LogHost.LogException(e, "Error receiving or processing fragments");
                    }
                }
                resultCallback(startTime, endTime, new List<ArchiveFragment>(0));
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "Error processing fragments");
            }
            finally
            {
                // Remove does nothing harmful when the cancel-all branch below has already cleared
                // this source.
                lock (_cancellationTokenSources)
                {
                    _cancellationTokenSources.Remove(cancellationTokenSource);
                }
            }
        };

        // Continuation for queued requests: a request cancelled while it waits its turn reports an
        // empty list without contacting the server.
        Action<Task> requestDone = t =>
        {
            if (cancellationTokenSource.IsCancellationRequested)
            {
                lock (_cancellationTokenSources)
                {
                    _cancellationTokenSources.Remove(cancellationTokenSource);
                }
                resultCallback(startTime, endTime, new List<ArchiveFragment>(0));
                return;
            }
            processRequest();
        };

        // The first call starts a long-running task directly; every later call is chained behind
        // the current tail.
        if (_taskGetFragments == null)
        {
            _taskGetFragments = new Task(processRequest, TaskCreationOptions.LongRunning);
            _cancellationTokenSources.Add(cancellationTokenSource);

            _taskGetFragments.Start();
        }
        else
        {
            var needCancel = false;
            lock (_cancellationTokenSources)
            {
                // Example: with four requests still pending, a fifth call cancels all four and
                // clears the list, so the queued ones finish at once with empty results. A request
                // already inside the proxy call still completes and reports its fragments.
                if (_cancellationTokenSources.Count > 3)
                {
                    needCancel = true;
                    foreach (var cancelToken in _cancellationTokenSources)
                    {
                        cancelToken.Cancel();
                    }
                    _cancellationTokenSources.Clear();
                }
                _cancellationTokenSources.Add(cancellationTokenSource);
            }
            // Waits up to 60 seconds for the last queued task; the new request is still chained
            // after it even when nothing was cancelled.
            if (needCancel && !_taskGetFragments.Wait(60000))
            {
                throw new TimeoutException("Failed to wait for the completion of previous tasks for fragments");
            }
            // The continuation is chained on the previous request, and its source is tracked above.
            _taskGetFragments = _taskGetFragments.ContinueWith(requestDone);
        }

        // The caller cancels this source to drop the request; the callback still runs, with an
        // empty list, when the cancellation is seen before the fetch.
        return cancellationTokenSource;
    }

    public void SetPlayParameters(DateTime startTime, DvrSearchMode dvrSearchMode, bool? forward, double speed)
    {
        _archiveSubStreamParameters = new ArchiveSubStreamParameters(startTime, dvrSearchMode, forward, speed);
    }

    public ArchiveSubStreamParameters GetPlayParameters()
    {
        return _archiveSubStreamParameters;
    }
}
