/*
 * Polls a self-diagnostics store for server issues and raises IssuesReceivedEvent with each
 * non-null batch. Flush starts a background loop at below-normal priority, tied to a fresh
 * cancellation token, and first cancels the previous token so the older loop stops at its next
 * check. Rewind and Dispose only cancel the current token. CheckForRemoteIssuesAsync performs a
 * single fetch outside the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor.SelfDiagnostics;
using Gardalor.Util;
using log4net;

public sealed class RemoteIssuesChecker : IDisposable, IRecordingSession
{
    /// <summary>
    /// Value handed to the delayer after every poll, whether the poll succeeded or failed.
    /// </summary>
    private const int SelfDiagnosticsGetIssuesDelay = 10000;
    private readonly ISelfDiagnosticsStore _remoteIssuesProvider;
    private readonly ISequenceWaiter _delayer;
    private CancellationTokenSource _cancellationTokenSource;

    public RemoteIssuesChecker(ISelfDiagnosticsStore remoteIssuesReceiver, ISequenceWaiter delayer)
    {
        if (remoteIssuesReceiver == null)
            throw new ArgumentNullException(nameof(remoteIssuesReceiver));
        if (delayer == null)
            throw new ArgumentNullException(nameof(delayer));
        _remoteIssuesProvider = remoteIssuesReceiver;
        _delayer = delayer;
        _cancellationTokenSource = new CancellationTokenSource();
    }

    public void Dispose()
    {
        _cancellationTokenSource.Cancel();
    }

    public event SelfDiagnosticsHandler IssuesReceivedEvent;

    public void Flush()
    {
        // Cancelling before replacing the source stops the loop started by an earlier Flush; each
        // loop captures its own token, so creating the new source does not revive the old loop.
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        CancellationToken cancellationToken = _cancellationTokenSource.Token;
        ThreadWrapper.Run(threadArgs => CheckForRemoteIssues(threadArgs, cancellationToken),
            "RemoteIssuesChecker Thread", ThreadPriority.BelowNormal);
    }

    public void Rewind()
    {
        _cancellationTokenSource.Cancel();
    }

    /// <summary>
    /// async void: callers cannot wait for the request, and errors after the await never reach
    /// their catch.
    /// </summary>
    public async void CheckForRemoteIssuesAsync()
    {
        List<SelfDiagnosticsIssue> remoteIssues = await _remoteIssuesProvider.GetIssuesAsync();
        if (remoteIssues != null)
            IssuesReceivedEvent?.Invoke(remoteIssues);
    }

    private void CheckForRemoteIssues(ThreadArgs threadArgs, CancellationToken cancellationToken)
    {
        // Stops when either the thread wrapper cancels or Rewind/Dispose/Flush cancels the token
        // that Flush made for this loop.
        while (threadArgs.IsNotCanceled && !cancellationToken.IsCancellationRequested)
        {
            try
            {
                // Blocks this background thread on the store's task, so polls run one after
                // another rather than overlapping.
                List<SelfDiagnosticsIssue> remoteIssues = _remoteIssuesProvider.GetIssuesAsync().GetAwaiter().GetResult();
                if (remoteIssues != null)
                    IssuesReceivedEvent?.Invoke(remoteIssues);
            }
            catch (Exception ex)
            {
                // A failed poll is only logged; the loop keeps going and still reaches the delay
                // in finally.
                LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex,
                    "Error when receiving results from the server");
            }
            finally
            {
                _delayer.SetDelay(SelfDiagnosticsGetIssuesDelay);
            }
        }
    }
}
