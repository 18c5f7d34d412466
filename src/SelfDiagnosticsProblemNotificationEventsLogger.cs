/*
 * Wraps an ISelfDiagnosticsReporter and relays issues both ways. Issues reported to this handler
 * go to the reporter and then to the base handler, and the reporter's status-change and
 * archive-thinning events are passed on to the base. The constructor clears a fixed set of issue
 * codes before subscribing, and Dispose unsubscribes and then disposes the reporter, so this
 * object owns it.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

public sealed class SelfDiagnosticsProblemNotificationEventsLogger : DiagnosticsHandlerBase
{
    private readonly ISelfDiagnosticsReporter _dependedOnExternalSource;

    public SelfDiagnosticsProblemNotificationEventsLogger(
        ISelfDiagnosticsReporter dependedOnExternalSource)
    {
        if (dependedOnExternalSource == null)
        {
            throw new ArgumentNullException(nameof(dependedOnExternalSource));
        }

        _dependedOnExternalSource = dependedOnExternalSource;
        // These clears run before the handlers below are attached, so any event they raise is not
        // relayed to the base.
        _dependedOnExternalSource.ClearIssue(IssueCode.ArchiveThinning);
        _dependedOnExternalSource.ClearIssue(IssueCode.TotalMemoryOverload);
        _dependedOnExternalSource.ClearIssue(IssueCode.TotalCpuOverload);
        _dependedOnExternalSource.ClearIssue(IssueCode.ProcessCpuOverload);
        _dependedOnExternalSource.ClearIssue(IssueCode.DeviceHasAuthorizationError);
        _dependedOnExternalSource.ClearIssue(IssueCode.DeviceConnectionHasBeenLost);
        _dependedOnExternalSource.ClearIssue(IssueCode.ArchiveHasBadStatus);

        _dependedOnExternalSource.ArchiveThinningStarted += new IssueReportedHandler(DependedOnExternalSource_ArchiveThinningStarted);
        _dependedOnExternalSource.ArchiveThinningFinished += new IssueReportedHandler(DependedOnExternalSource_ArchiveThinningFinished);
        _dependedOnExternalSource.IssueStatusChanged += new IssueReportedHandler(DependedOnExternalSource_IssueStatusChanged);
    }

    public override void Dispose()
    {
        // Removing a freshly created delegate still works because delegates compare equal by
        // target and method.
        _dependedOnExternalSource.ArchiveThinningStarted -= new IssueReportedHandler(DependedOnExternalSource_ArchiveThinningStarted);
        _dependedOnExternalSource.ArchiveThinningFinished -= new IssueReportedHandler(DependedOnExternalSource_ArchiveThinningFinished);
        _dependedOnExternalSource.IssueStatusChanged -= new IssueReportedHandler(DependedOnExternalSource_IssueStatusChanged);
        // The reporter is disposed here, so the caller must not use it after this handler is
        // disposed.
        _dependedOnExternalSource.Dispose();

        base.Dispose();
    }

    public override void ReportIssue(IssueCode code, string description, IssueStatus status)
    {
        _dependedOnExternalSource.ReportIssue(code, description, status);

        base.ReportIssue(code, description, status);
    }

    private void DependedOnExternalSource_IssueStatusChanged(IssueEventArgs args)
    {
        // This calls base.ReportIssue rather than the override, so the change is not sent back to
        // the reporter it came from; Initiator is passed as the description.
        base.ReportIssue(args.Code, args.Initiator, args.Status);
    }

    private void DependedOnExternalSource_ArchiveThinningFinished(IssueEventArgs args)
    {
        OnArchiveThinningFinished(args);
    }

    private void DependedOnExternalSource_ArchiveThinningStarted(IssueEventArgs args)
    {
        OnArchiveThinningStarted(args);
    }
}
