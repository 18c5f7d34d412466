/*
 * Connects an external issue reporter to the subscriber base. The constructor registers a fixed
 * list of issue codes and subscribes to three reporter events. State updates go to both the
 * reporter and the base, and reporter events come back as state changes, syncs or base updates.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

public sealed class IssueForwarder : SubscriberBase
{
    private readonly IIssueCodeReporter _issuer;
    public IssueForwarder(IIssueCodeReporter dependedOnExternalSource)
    {
        if (dependedOnExternalSource == null)
        {
            throw new ArgumentNullException(nameof(dependedOnExternalSource));
        }
        _issuer = dependedOnExternalSource;
        // Seven codes are registered before the event handlers below are attached.
        _issuer.ReportIssueCode(IssueCode.ArchiveThinning);
        _issuer.ReportIssueCode(IssueCode.TotalMemoryOverload);
        _issuer.ReportIssueCode(IssueCode.TotalCpuOverload);
        _issuer.ReportIssueCode(IssueCode.ProcessCpuOverload);
        _issuer.ReportIssueCode(IssueCode.DeviceHasAuthorizationError);
        _issuer.ReportIssueCode(IssueCode.DeviceConnectionHasBeenLost);
        _issuer.ReportIssueCode(IssueCode.ArchiveHasBadStatus);
        ((IIssueReporter)_issuer).StateChanged += new SelfDiagnosticsIssueHandler(OnProblemCenterIssuerStateChanged);
        ((IIssueReporter)_issuer).SynchronizationChanged += new SelfDiagnosticsIssueHandler(OnProblemCenterIssuerSynchronizationChanged);
        ((IIssueReporter)_issuer).ResetIssueWithReason += new SelfDiagnosticsIssueHandler(PropagateSelfDiagnosticsIssue);
    }

    /// <summary>
    /// New delegates for the same methods remove the earlier subscriptions, because delegate
    /// equality compares target and method. The reporter is disposed after unsubscribing and before
    /// the base detaches.
    /// </summary>
    public override void Detach()
    {
        ((IIssueReporter)_issuer).StateChanged -= new SelfDiagnosticsIssueHandler(OnProblemCenterIssuerStateChanged);
        ((IIssueReporter)_issuer).SynchronizationChanged -= new SelfDiagnosticsIssueHandler(OnProblemCenterIssuerSynchronizationChanged);
        ((IIssueReporter)_issuer).ResetIssueWithReason -= new SelfDiagnosticsIssueHandler(PropagateSelfDiagnosticsIssue);
        ((IDisposable)_issuer).Dispose();
        base.Detach();
    }

    /// <summary>
    /// The reporter is updated first, then the base.
    /// </summary>
    public override void ActualizeIssueState(IssueCode id, string reason, IssueStatus state)
    {
        ((IIssueReporter)_issuer).ActualizeIssueState(id, reason, state);
        base.ActualizeIssueState(id, reason, state);
    }

    private void PropagateSelfDiagnosticsIssue(DiagnosticIssue issue)
    {
        // This calls the base method directly, not the override, so a reset raised by the reporter
        // is not sent back to it.
        base.ActualizeIssueState(issue.Code, issue.Initiator, issue.Status);
    }

    private void OnProblemCenterIssuerSynchronizationChanged(DiagnosticIssue args)
    {
        Sync(args);
    }

    private void OnProblemCenterIssuerStateChanged(DiagnosticIssue args)
    {
        FireIssueStateChanged(args);
    }
}
