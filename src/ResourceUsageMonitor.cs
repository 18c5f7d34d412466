/*
 * Raises an overload issue when a sampled usage value stays above a threshold and resolves it when
 * the value falls back. Derived classes fill currentUsage in ReadUsage, and Check compares it with
 * the limit. Check keeps _status and _timeBegin as a pending-overload timer across calls.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;
using CommonTools;
using Gardalor;

abstract class ResourceUsageMonitor : IssueNotifierBase
{
    protected double currentUsage;
    private const int IssueResolveIntervalMsec = 30000;
    private readonly int _issueCpuLimit;
    private readonly IssueCode _issueCode;
    protected readonly INetworkInterfaceMonitor usageProvider;
    private readonly ITimeWindowChecker _timeComparer;
    private DateTime _timeBegin;
    /// <summary>
    /// True while an overload has been seen but not yet reported.
    /// </summary>
    private bool _status;

    protected abstract void ReadUsage();

    protected ResourceUsageMonitor(INetworkInterfaceMonitor performanceProvider, ITimeWindowChecker timeComparer, int issueLimit, IssueCode issueCode)
    {
        if (performanceProvider == null)
        {
            throw new ArgumentNullException("performanceProvider");
        }
        if (timeComparer == null)
        {
            throw new ArgumentNullException("timeComparer");
        }

        _issueCpuLimit = issueLimit;
        _issueCode = issueCode;
        usageProvider = performanceProvider;
        _timeComparer = timeComparer;
    }

    public override void Check()
    {
        try
        {
            ReadUsage();

            // Strictly greater: with a limit of 75, a reading of 75 counts as normal.
            bool isCpuOverloaded = currentUsage > _issueCpuLimit;

            // isRaised comes from the base class; a resolution is sent only while an issue is
            // raised, and any pending timer is cleared.
            if (!isCpuOverloaded && isRaised)
            {
                HandleIssue(new InternalIssue(_issueCode)
                {
                    Data = currentUsage.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    Status = IssueStatus.Resolved
                });
                _status = false;
                return;
            }

            if (!isCpuOverloaded)
            {
                _status = false;
                return;
            }

            if (_status)
            {
                // While IsWithinWindow(now, start, 30000) returns false the overload stays
                // pending; the first true result raises it.
                if (!_timeComparer.IsWithinWindow(DateTime.UtcNow, _timeBegin, IssueResolveIntervalMsec))
                {
                    return;
                }

                var issue = new InternalIssue(_issueCode)
                {
                    Data = currentUsage.ToString(System.Globalization.CultureInfo.InvariantCulture)
                };
                RaiseIssue(issue);
                // Clearing the flag makes a continuing overload restart the timer on the next
                // call.
                _status = false;
                return;
            }

            _timeBegin = DateTime.UtcNow;
            _status = true;
        }
        catch (Exception exc)
        {
            LogHost.GetLogger2("SelfDiagnostics").LogInfoException(exc, @"Error trying to receive download data");
        }
    }
}
