/*
 * Relays diagnostic issues between an external issue-reporting service and the base observer. The
 * constructor registers seven issue codes with the service and subscribes to its three issue
 * events. Service and component issues are re-raised through the base raise methods, and
 * optional-component issues feed the base issue update. Local updates go to the service first,
 * then to the base. ReleaseResources unsubscribes from the events and then disposes the service.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

public sealed class DiagnosticsIssueRelay : IssueObserverBase
{
	private readonly IIssueReportingService _dependedOnExternalSource;

	public DiagnosticsIssueRelay(IIssueReportingService dependedOnExternalSource)
	{
		if (dependedOnExternalSource == null)
		{
			throw new ArgumentNullException(nameof(dependedOnExternalSource));
		}
		_dependedOnExternalSource = dependedOnExternalSource;
		_dependedOnExternalSource.RegisterIssue(IssueCode.ArchiveThinning);
		_dependedOnExternalSource.RegisterIssue(IssueCode.TotalMemoryOverload);
		_dependedOnExternalSource.RegisterIssue(IssueCode.TotalCpuOverload);
		_dependedOnExternalSource.RegisterIssue(IssueCode.ProcessCpuOverload);
		_dependedOnExternalSource.RegisterIssue(IssueCode.DeviceHasAuthorizationError);
		_dependedOnExternalSource.RegisterIssue(IssueCode.DeviceConnectionHasBeenLost);
		_dependedOnExternalSource.RegisterIssue(IssueCode.ArchiveHasBadStatus);
		_dependedOnExternalSource.ServiceIssueAppeared += DependedOnExternalSourceOnServiceIssueAppeared;
		_dependedOnExternalSource.ComponentIssueAppeared += DependedOnExternalSourceOnComponentIssueAppeared;
		_dependedOnExternalSource.OptionalComponentIssueAppeared += DependedOnExternalSourceOnOptionalComponentIssueAppeared;
	}

	public override void ReleaseResources()
	{
		_dependedOnExternalSource.ServiceIssueAppeared -= DependedOnExternalSourceOnServiceIssueAppeared;
		_dependedOnExternalSource.ComponentIssueAppeared -= DependedOnExternalSourceOnComponentIssueAppeared;
		_dependedOnExternalSource.OptionalComponentIssueAppeared -= DependedOnExternalSourceOnOptionalComponentIssueAppeared;
		// The relay disposes the service it was given, so the caller should not keep using that
		// service after release.
		_dependedOnExternalSource.Dispose();
		base.ReleaseResources();
	}

	public override void UpdateIssue(IssueCode issueCode, string deviceIdentifier, IssueStatus issueStatus)
	{
		_dependedOnExternalSource.UpdateIssue(issueCode, deviceIdentifier, issueStatus);
		base.UpdateIssue(issueCode, deviceIdentifier, issueStatus);
	}

	private void DependedOnExternalSourceOnOptionalComponentIssueAppeared(IssueEventArgs e)
	{
		// This calls the base method rather than the override, so the issue is not sent back to
		// the service that reported it.
		base.UpdateIssue(e.Code, e.Initiator, e.Status);
	}

	private void DependedOnExternalSourceOnServiceIssueAppeared(IssueEventArgs e)
	{
		RiseServiceIssueAppeared(e);
	}

	private void DependedOnExternalSourceOnComponentIssueAppeared(IssueEventArgs e)
	{
		RiseComponentIssueAppeared(e);
	}
}
