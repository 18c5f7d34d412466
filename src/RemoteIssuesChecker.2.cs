/*
 * Polls a remote issues receiver in a loop on a dedicated thread with below-normal priority, and
 * raises IssuesReceived with each non-null result. Begin cancels any current loop and starts a new
 * one with a fresh token. Shutdown and Dispose only cancel the current token. Each pass starts
 * QueryIssues and then hands the check period to the delayer.
 */
using System;
using System.Threading;
using Gardalor.Util;

public sealed class RemoteIssuesChecker : IDisposable, IServiceHost {
    private readonly IRemoteIssuesReceiver remoteIssuesReceiver;
    private readonly IPlaybackPositioner delayer;
    private CancellationTokenSource cancellationTokenSource;

    public RemoteIssuesChecker(IRemoteIssuesReceiver remoteIssuesReceiver, IPlaybackPositioner delayer) {
        if ( remoteIssuesReceiver == null ) {
            throw new ArgumentNullException("remoteIssuesReceiver");
        }
        if (delayer == null) {
            throw new ArgumentNullException("delayer");
        }
        this.remoteIssuesReceiver = remoteIssuesReceiver;
        this.delayer = delayer;
        this.cancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>Issues received</summary>
    public event IssuesReportedHandler IssuesReceived;

    public void Dispose() {
        if ( cancellationTokenSource.IsCancellationRequested == false ) {
            cancellationTokenSource.Cancel();
        }
    }

    public void Begin() {
        if ( cancellationTokenSource.IsCancellationRequested == false ) {
            cancellationTokenSource.Cancel();
        }

        // A cancelled source cannot be reset, so a new one is made. The old thread still holds the
        // old, cancelled token and leaves its loop.
        cancellationTokenSource = new CancellationTokenSource();
        // The token is captured locally so the thread is not affected when a later Begin replaces
        // the field.
        var cancellationToken = cancellationTokenSource.Token;
        var thread = ThreadUtils.CreateThread(() => QueryThread(cancellationToken), "RemoteIssuesChecker Thread", ThreadPriority.BelowNormal);
        thread.Start();
    }

    public void Shutdown() {
        if ( cancellationTokenSource.IsCancellationRequested == false ) {
            cancellationTokenSource.Cancel();
        }
    }

    /// <summary>
    /// That is 10 seconds between passes.
    /// </summary>
    private const int CheckPeriodInMilliseconds = 10000;

    private void QueryThread(CancellationToken cancellationToken) {
        while (cancellationToken.IsCancellationRequested == false) {
            try {
                QueryIssues();
            }
            catch (Exception err) {
                SelfDiagnosticsLog.Logger.LogInfoException(err, "Ошибка при получении результатов с сервера");
            }
            finally {
                // This sits in finally so the period is applied after a failed pass too.
                delayer.SetPosition(CheckPeriodInMilliseconds);
            }
        }
    }

    /// <summary>
    /// This is async void, so the loop does not wait for the query to finish, and callers cannot
    /// observe failures. Errors are logged here instead.
    /// </summary>
    public async void QueryIssues() {
        try {
            var remoteIssues = await remoteIssuesReceiver.CollectIssuesAsync();
            // The receiver returns null on any failure, so subscribers only ever get real results.
            if ( remoteIssues != null ) {
                IssuesReceived?.Invoke(remoteIssues);
            }
        }
        catch (Exception err) {
            SelfDiagnosticsLog.Logger.LogInfoException(err, "Ошибка при получении результатов с сервера");
        }
    }
}
