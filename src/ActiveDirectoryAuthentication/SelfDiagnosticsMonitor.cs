/*
 * Connects an issue store and a poller to subscribers. Report puts issues into the store, Flush
 * starts the poller and Clear stops it. Each batch the poller passes to HandleIssues goes to the
 * handlers registered here. Dispose disposes both the poller and the store.
 */
namespace ActiveDirectoryAuthentication
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using Gardalor.SelfDiagnostics;

    using GisLogging;

    public sealed class SelfDiagnosticsMonitor : ISelfDiagnosticsSink, IDisposable
    {
        private readonly ISelfDiagnosticsIssueStore _issueStore;

        private readonly SelfDiagnosticsPoller _poller;

        private IssueEventHandler _issueHandler;

        public SelfDiagnosticsMonitor(ISelfDiagnosticsIssueStore issueStore, SelfDiagnosticsPoller poller)
        {
            _issueStore = issueStore;
            _poller = poller;

            // The poller callback stays attached for the monitor's whole lifetime and is removed
            // only in Dispose.
            _poller.AddIssueHandler(HandleIssues);
        }

        public void Dispose()
        {
            // Teardown order: detach the callback, stop and dispose the poller, then dispose the
            // store.
            _poller.RemoveIssueHandler(HandleIssues);
            _poller.Stop();
            _poller.Dispose();
            _issueStore.Dispose();
        }

        /// <summary>
        /// Lock-free add: the combined delegate is published only if no other thread changed the
        /// field since it was read; otherwise the loop retries with the newer value.
        /// </summary>
        public void AddIssueHandler(IssueEventHandler value)
        {
            IssueEventHandler eventDelegate;
            IssueEventHandler current = _issueHandler;
            do
            {
                eventDelegate = current;
                IssueEventHandler combined = (IssueEventHandler)Delegate.Combine(eventDelegate, value);
                current = Interlocked.CompareExchange(ref _issueHandler, combined, eventDelegate);
            }
            while (current != eventDelegate);
        }

        /// <summary>
        /// Same compare-and-swap retry as AddIssueHandler, built with Delegate.Remove.
        /// </summary>
        public void RemoveIssueHandler(IssueEventHandler value)
        {
            IssueEventHandler eventDelegate;
            IssueEventHandler current = _issueHandler;
            do
            {
                eventDelegate = current;
                IssueEventHandler combined = (IssueEventHandler)Delegate.Remove(eventDelegate, value);
                current = Interlocked.CompareExchange(ref _issueHandler, combined, eventDelegate);
            }
            while (current != eventDelegate);
        }

        public void Report(SelfDiagnosticsIssue issue)
        {
            _issueStore.Report(issue);
        }

        public void Flush()
        {
            _poller.Start();
        }

        public void Clear()
        {
            _poller.Stop();
        }

        private void HandleIssues(List<SelfDiagnosticsIssue> issues)
        {
            // With no subscribers, the batch is simply dropped.
            _issueHandler?.Invoke(issues);
        }
    }
}
