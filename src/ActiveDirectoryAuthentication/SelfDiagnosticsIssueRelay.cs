/*
 * Diagnostics issue source that, when given an external source, links it to this source's own
 * issue handling. The constructor registers a fixed set of issue codes for tracking on the
 * external source and subscribes to its raised, resolved and reported notifications, which are
 * re-raised or reported through the base class. ReportIssue sends local reports to both sides.
 * Dispose unsubscribes from the external source and then disposes it.
 */
namespace ActiveDirectoryAuthentication
{
    using System;

    using Gardalor.SelfDiagnostics.Issues;

    public sealed class SelfDiagnosticsIssueRelay : DiagnosticsIssueSourceBase
    {
        private readonly ExternalIssueSource _externalSource;

        /// <summary>
        /// Without an external source, the relay behaves as the base source alone; ReportIssue and
        /// Dispose skip the external steps.
        /// </summary>
        public SelfDiagnosticsIssueRelay()
        {
        }

        public SelfDiagnosticsIssueRelay(ExternalIssueSource dependedOnExternalSource)
        {
            if (dependedOnExternalSource == null)
            {
                throw new ArgumentNullException("dependedOnExternalSource");
            }

            _externalSource = dependedOnExternalSource;
            // These nine codes are registered for tracking before any handler is attached.
            _externalSource.AddTrackedIssueCode(IssueCode.ArchiveThinning);
            _externalSource.AddTrackedIssueCode(IssueCode.TotalMemoryOverload);
            _externalSource.AddTrackedIssueCode(IssueCode.TotalCpuOverload);
            _externalSource.AddTrackedIssueCode(IssueCode.ProcessCpuOverload);
            _externalSource.AddTrackedIssueCode(IssueCode.DeviceHasAuthorizationError);
            _externalSource.AddTrackedIssueCode(IssueCode.DeviceConnectionHasBeenLost);
            _externalSource.AddTrackedIssueCode(IssueCode.ArchiveHasBadStatus);
            _externalSource.AddTrackedIssueCode(IssueCode.VideoAnalyticsServerConnectionLost);
            _externalSource.AddTrackedIssueCode(IssueCode.FaceCompleteDatabaseUpdating);

            _externalSource.AddIssueRaisedHandler(HandleIssueRaised);
            _externalSource.AddIssueResolvedHandler(HandleIssueResolved);
            _externalSource.AddIssueReportedHandler(HandleIssueReported);
        }

        public override void Dispose()
        {
            if (_externalSource != null)
            {
                _externalSource.RemoveIssueRaisedHandler(HandleIssueRaised);
                _externalSource.RemoveIssueResolvedHandler(HandleIssueResolved);
                _externalSource.RemoveIssueReportedHandler(HandleIssueReported);
                _externalSource.Dispose();
            }

            base.Dispose();
        }

        public override void ReportIssue(IssueCode code, string message, IssueStatus status)
        {
            // Local reports go to the external source first, then to the base source.
            _externalSource?.ReportIssue(code, message, status);
            base.ReportIssue(code, message, status);
        }

        private void HandleIssueReported(IssueNotification notification)
        {
            // Calls base.ReportIssue rather than the override, so an issue that came from the
            // external source is not sent back to it.
            base.ReportIssue(notification.GetCode(), notification.GetMessage(), notification.GetStatus());
        }

        private void HandleIssueResolved(IssueNotification notification)
        {
            OnIssueResolved(notification);
        }

        private void HandleIssueRaised(IssueNotification notification)
        {
            OnIssueRaised(notification);
        }
    }
}
