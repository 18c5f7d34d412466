/*
 * Connects an external issue reporter to the IssueMonitor base. The constructor raises a fixed set
 * of issue codes on the source and then subscribes to three of its events. Status changes from the
 * source are fed into the base monitor, and issues reported through this class go to both the
 * source and the base. ReleaseSubscriptions undoes the constructor's subscriptions and disposes
 * the source.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

#region Classes

public sealed class IssueEventForwarder : IssueMonitor
{
    #region Fields

    /// <summary>
    /// Besides IIssueReporter, this object must also implement IEventBroker and IDisposable, or the
    /// casts below throw InvalidCastException.
    /// </summary>
    private readonly IIssueReporter _externalIssueSource;

    #endregion

    #region Constructors

    public IssueEventForwarder(IIssueReporter dependedOnExternalSource)
    {
        if (dependedOnExternalSource == null)
            throw new ArgumentNullException("dependedOnExternalSource");

        _externalIssueSource = dependedOnExternalSource;
        // All seven codes are raised before any of the handlers below is subscribed.
        _externalIssueSource.RaiseIssue(IssueCode.ArchiveThinning);
        _externalIssueSource.RaiseIssue(IssueCode.TotalMemoryOverload);
        _externalIssueSource.RaiseIssue(IssueCode.TotalCpuOverload);
        _externalIssueSource.RaiseIssue(IssueCode.ProcessCpuOverload);
        _externalIssueSource.RaiseIssue(IssueCode.DeviceHasAuthorizationError);
        _externalIssueSource.RaiseIssue(IssueCode.DeviceConnectionHasBeenLost);
        _externalIssueSource.RaiseIssue(IssueCode.ArchiveHasBadStatus); //#32417
        ((IEventBroker)_externalIssueSource).OnInformationIssueStatusChanged += HandleInformationIssueChanged;
        ((IEventBroker)_externalIssueSource).OnTransmitterCheckInIssueStatusChanged +=
            HandleTransmitterCheckInInformationIssueChanged;
        ((IEventBroker)_externalIssueSource).OnIssueStatusChanged += HandleIssue;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Handlers are detached before the source is disposed, and the base cleanup runs last.
    /// </summary>
    public override void ReleaseSubscriptions()
    {
        ((IEventBroker)_externalIssueSource).OnInformationIssueStatusChanged -= HandleInformationIssueChanged;
        ((IEventBroker)_externalIssueSource).OnTransmitterCheckInIssueStatusChanged -= HandleTransmitterCheckInInformationIssueChanged;
        ((IEventBroker)_externalIssueSource).OnIssueStatusChanged -= HandleIssue;
        ((IDisposable)_externalIssueSource).Dispose();
        base.ReleaseSubscriptions();
    }

    /// <summary>
    /// The source's broker receives the report first, then the base monitor.
    /// </summary>
    public override void ReportIssue(IssueCode issueCode, string objectIdentifier, IssueStatus status)
    {
        ((IEventBroker)_externalIssueSource).ReportIssue(issueCode, objectIdentifier, status);
        base.ReportIssue(issueCode, objectIdentifier, status);
    }

    #endregion

    #region EventHandlers

    private void HandleIssue(IssueEventArgs container)
    {
        // This calls base.ReportIssue rather than this class's override, so an event that came
        // from the source is not reported back to it.
        base.ReportIssue(container.Code, container.Initiator,
            container.Status); //NOTICE 19652  тут не прокинуть container ибо сбивается порядок событий
    }

    private void HandleTransmitterCheckInInformationIssueChanged(IssueEventArgs container)
    {
        // The event arguments are passed on unchanged.
        HandleTransmitterCheckInInformationIssue(container);
    }

    private void HandleInformationIssueChanged(IssueEventArgs container)
    {
        // The event arguments are passed on unchanged, as in the check-in handler above.
        HandleInformationIssue(container);
    }
    #endregion
}

#endregion Classes
