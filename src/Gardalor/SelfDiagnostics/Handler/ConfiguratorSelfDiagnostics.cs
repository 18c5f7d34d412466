/*
 * Mirrors an external issue reporter into this registry. The constructor passes a fixed set of
 * issue codes to the reporter and then subscribes to its detected, resolved and deleted events,
 * which become the base registry's AddIssue, ResolveIssue and SetIssueStatus calls. SetIssueStatus
 * goes to the reporter first and then to the base. Dispose unsubscribes the handlers and disposes
 * the reporter before the base is disposed. With the parameterless constructor the reporter is
 * null, so only the base behaviour applies.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

namespace Gardalor.SelfDiagnostics.Handler
{
    /// <summary>
    /// Обработчик самодиагностики конфигуратора.
    /// </summary>    
    public sealed class ConfiguratorSelfDiagnostics : IssueRegistryBase
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used. Once set, this instance owns the
        /// reporter, because Dispose disposes it.
        /// </summary>
        private readonly IIssueReporter _dependedOnExternalSource;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ConfiguratorSelfDiagnostics()
        {

        }

        /// <summary>
        /// Конструктор
        /// </summary>        
        public ConfiguratorSelfDiagnostics(IIssueReporter dependedOnExternalSource)
        {
            if (dependedOnExternalSource == null)
            {
                throw new ArgumentNullException(nameof(dependedOnExternalSource));
            }

            _dependedOnExternalSource = dependedOnExternalSource;

            // Eight codes are passed to ReportIssue before any handler is attached, so an event
            // raised synchronously during these calls would not reach this registry.
            // FaceCompleteDatabaseUpdating is not among them.
            _dependedOnExternalSource.ReportIssue(IssueCode.ArchiveThinning);
            _dependedOnExternalSource.ReportIssue(IssueCode.TotalMemoryOverload);
            _dependedOnExternalSource.ReportIssue(IssueCode.TotalCpuOverload);
            _dependedOnExternalSource.ReportIssue(IssueCode.ProcessCpuOverload);
            _dependedOnExternalSource.ReportIssue(IssueCode.DeviceHasAuthorizationError);
            _dependedOnExternalSource.ReportIssue(IssueCode.DeviceConnectionHasBeenLost);
            _dependedOnExternalSource.ReportIssue(IssueCode.ArchiveHasBadStatus);
            _dependedOnExternalSource.ReportIssue(IssueCode.VideoAnalyticsServerConnectionLost);

            // Each handler subscribed here must be removed in Dispose, or the reporter keeps a
            // reference to this object.
            _dependedOnExternalSource.IssueResolvedDelegate +=
                OnIssueHasBeenResolvedItself;
            _dependedOnExternalSource.IssueHasBeenDetectedDelegate +=
                OnIssueHasBeenDetected;
            _dependedOnExternalSource.IssueHasBeenDeletedDelegate +=
                OnIssueHasBeenRemovedFromSource;
        }

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        public override void Dispose()
        {
            // Null when the parameterless constructor was used; only the base is disposed then.
            if (_dependedOnExternalSource != null)
            {
                _dependedOnExternalSource.IssueResolvedDelegate -=
                    OnIssueHasBeenResolvedItself;
                _dependedOnExternalSource.IssueHasBeenDetectedDelegate -=
                    OnIssueHasBeenDetected;
                _dependedOnExternalSource.IssueHasBeenDeletedDelegate -=
                    OnIssueHasBeenRemovedFromSource;

                // Called after the handlers are removed, so events raised while the reporter shuts
                // down are not forwarded.
                _dependedOnExternalSource.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// Устанавливает статус проблемы.
        /// </summary>
        /// <param name="issueCode">код проблемы, для которой устанавливается статус</param>
        /// <param name="initiatorName">имя источника, который однозначно идентифицирует точку подключения, где обнаружена
        /// проблема</param>
        /// <param name="issueStatus">статус, который может быть присвоен проблеме</param>
        public override void SetIssueStatus(IssueCode issueCode, string initiatorName, IssueStatus issueStatus)
        {
            // The null-conditional call skips the reporter when none was supplied, but the base
            // registry is still updated.
            _dependedOnExternalSource?.SetIssueStatus(issueCode, initiatorName, issueStatus);
            base.SetIssueStatus(issueCode, initiatorName, issueStatus);
        }

        #region event handlers

        private void OnIssueHasBeenRemovedFromSource(InternalIssue issue)
        {
            // Calls base.SetIssueStatus rather than the override, so the status is not sent back
            // to the reporter that raised the event.
            base.SetIssueStatus(issue.IssueCode, issue.Initiator, issue.Status);
        }

        private void OnIssueHasBeenDetected(InternalIssue issue)
        {
            base.AddIssue(issue);
        }

        private void OnIssueHasBeenResolvedItself(InternalIssue issue)
        {
            base.ResolveIssue(issue);
        }

        #endregion
    }
}
