/*
 * Links an IIssueReporter to the base issue registry in both directions. The constructor registers
 * a fixed set of issue codes with the reporter and subscribes to its occurred, resolved and
 * changed events. Each event is mirrored into the base registry. Local updates go to the reporter
 * first and then to the base. Dispose removes the subscriptions before disposing the reporter and
 * the base. The reporter must also implement ISelfDiagnosticsReporter2 and IDisposable, or the
 * casts throw.
 */
using System;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Диагностический двигатель - инициализирует и управляет видимостью проблем.
/// Проблемы создаются и разрешаются через обертку.
/// </summary>
public sealed class IssueForwarder : IssueRegistryBase
{
	/// <summary>
	/// Stays null when the parameterless constructor is used; UpdateIssue and Dispose check for
	/// null before touching it.
	/// </summary>
	private readonly IIssueReporter _reporter;
	/// <summary>
	/// Конструктор диагностического двигателя
	/// </summary>
	public IssueForwarder(){

	}

	/// <summary>
	/// Конструктор диагностического двигателя
	/// </summary>
	/// <param name="dependedOnExternalSource">Внешний источник данных</param>
	public IssueForwarder(IIssueReporter dependedOnExternalSource)
	{
		// Rejected before any event subscription or issue registration is made.
		if (dependedOnExternalSource == null)
			throw new System.ArgumentNullException("dependedOnExternalSource");
		_reporter = dependedOnExternalSource;
		// Проблемы, отображаемые в данном проекте
		_reporter.ReportIssue(IssueCode.ArchiveThinning);
		_reporter.ReportIssue(IssueCode.TotalMemoryOverload);
		_reporter.ReportIssue(IssueCode.TotalCpuOverload);
		_reporter.ReportIssue(IssueCode.ProcessCpuOverload);
		_reporter.ReportIssue(IssueCode.DeviceHasAuthorizationError);
		_reporter.ReportIssue(IssueCode.DeviceConnectionHasBeenLost);
		_reporter.ReportIssue(IssueCode.ArchiveHasBadStatus);
		_reporter.ReportIssue(IssueCode.VideoAnalyticsServerConnectionLost);
		_reporter.ReportIssue(IssueCode.FaceCompleteDatabaseUpdating);
		((ISelfDiagnosticsReporter2)_reporter).IssueResolved += new IssueReportedHandler(OnIssueResolved);
		((ISelfDiagnosticsReporter2)_reporter).IssueOccurred += new IssueReportedHandler(OnIssueOccurred);
		((ISelfDiagnosticsReporter2)_reporter).IssueChanged += new IssueReportedHandler(OnIssueChanged);
	}

	/// <summary>
	/// Removing a new delegate instance still works, because delegates with the same target and
	/// method compare equal; unhooking comes before disposal so no event reaches a disposed
	/// registry.
	/// </summary>
	public override void Dispose()
	{
		if (_reporter != null)
			((ISelfDiagnosticsReporter2)_reporter).IssueResolved -= new IssueReportedHandler(OnIssueResolved);
		if (_reporter != null)
			((ISelfDiagnosticsReporter2)_reporter).IssueOccurred -= new IssueReportedHandler(OnIssueOccurred);
		if (_reporter != null)
			((ISelfDiagnosticsReporter2)_reporter).IssueChanged -= new IssueReportedHandler(OnIssueChanged);
		if (_reporter != null)
			((IDisposable)_reporter).Dispose();
		base.Dispose();
	}
	
	public override void UpdateIssue(IssueCode issueCode,string deviceIdentifier,IssueStatus issueStatus)
	{
		// Отправка проблем в движок диагностики
		if (((ISelfDiagnosticsReporter2)_reporter) != null)
			((ISelfDiagnosticsReporter2)_reporter).UpdateIssue(issueCode,deviceIdentifier,issueStatus);

		// The base is updated even when no reporter is attached.
		base.UpdateIssue(issueCode,deviceIdentifier,issueStatus);
	}
	
	/// <summary>
	/// Calls base.UpdateIssue rather than this override, so a change coming from the reporter is
	/// not sent back to it.
	/// </summary>
	private void OnIssueChanged(InternalIssue issue)
	{
		base.UpdateIssue(issue.IssueCode, issue.Initiator, issue.Status);
	}

	private void OnIssueOccurred(InternalIssue issue)
	{
		AddIssue(issue);
	}

	private void OnIssueResolved(InternalIssue issue)
	{
		ResolveIssue(issue);
	}
}
