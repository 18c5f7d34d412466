/*
 * Relays issue state between an external diagnostics reporter and the base dispatcher. The
 * constructor registers seven issue codes with the reporter and subscribes to three of its events,
 * and each handler passes the event arguments into the base dispatcher. SetIssueStatus pushes
 * status the other way, to the reporter first and then to the base. Stop detaches the handlers and
 * disposes the reporter.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Слежение за проблемами ОС CMS-сервера(не ОС устройства)
/// Слежение за проблемами всех устройств и подключений
/// </summary>
public sealed class IssueEventRelay : IssueEventDispatcher
{
  private readonly IDiagnosticsReporter _dependedOnExternalSource;

  public IssueEventRelay(IDiagnosticsReporter dependedOnExternalSource)
  {
    if (dependedOnExternalSource == null)
    {
      throw new ArgumentNullException("dependedOnExternalSource");
    }

    _dependedOnExternalSource = dependedOnExternalSource;

    _dependedOnExternalSource.ReportIssue(IssueCode.ArchiveThinning);
    _dependedOnExternalSource.ReportIssue(IssueCode.TotalMemoryOverload);
    _dependedOnExternalSource.ReportIssue(IssueCode.TotalCpuOverload);
    _dependedOnExternalSource.ReportIssue(IssueCode.ProcessCpuOverload);

    _dependedOnExternalSource.ReportIssue(IssueCode.DeviceHasAuthorizationError);
    _dependedOnExternalSource.ReportIssue(IssueCode.DeviceConnectionHasBeenLost);
    _dependedOnExternalSource.ReportIssue(IssueCode.ArchiveHasBadStatus);

    _dependedOnExternalSource.AllIssuesHaveBeenReset += AllIssuesHaveBeenReset;
    _dependedOnExternalSource.IssueStatusHasBeenSet += IssueStatusHasBeenSet;
    _dependedOnExternalSource.IndicatorValueHasBeenSet += IndicatorValueHasBeenSet;
  }

  public override void Stop()
  {
    _dependedOnExternalSource.AllIssuesHaveBeenReset -= AllIssuesHaveBeenReset;
    _dependedOnExternalSource.IssueStatusHasBeenSet -= IssueStatusHasBeenSet;
    _dependedOnExternalSource.IndicatorValueHasBeenSet -= IndicatorValueHasBeenSet;

    // Handlers are detached before disposing, so the disposed reporter holds no references back
    // into this relay.
    _dependedOnExternalSource.Dispose();
    base.Stop();
  }

  public override void SetIssueStatus(IssueCode code, string key, IssueStatus status)
  {
    // The reporter is updated before the base dispatcher.
    _dependedOnExternalSource.SetIssueStatus(code, key, status);
    base.SetIssueStatus(code, key, status);
  }

  /// <summary>
  /// Calls base.SetIssueStatus rather than the override, so the status is not sent back to the
  /// reporter it came from.
  /// </summary>
  private void IndicatorValueHasBeenSet(IssueEventArgs args)
  {
    // поднимаем значения EventHandler от источника выше
    base.SetIssueStatus(args.Code, args.Initiator, args.Status);
  }

  /// <summary>
  /// Forwards the arguments unchanged to ReportIssue.
  /// </summary>
  private void IssueStatusHasBeenSet(IssueEventArgs args)
  {
    // поднимаем значения EventHandler от источника выше
    ReportIssue(args);
  }

  /// <summary>
  /// Forwards the arguments unchanged to ReportIssueResolved.
  /// </summary>
  private void AllIssuesHaveBeenReset(IssueEventArgs args)
  {
    // поднимаем значения EventHandler от источника выше
    ReportIssueResolved(args);
  }
}
