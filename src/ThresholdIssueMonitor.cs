/*
 * On each Finish, samples the load through the subclass's UpdateCurrentLoad and compares it with a
 * fixed threshold. An issue is raised only after the load has stayed above the threshold for the
 * 30000 interval, as judged by the tolerance policy. A drop to or below the threshold resolves an
 * active issue and cancels any pending window. Errors are logged instead of thrown.
 */
using Gardalor.SelfDiagnostics.Issues;
using System;

internal abstract class ThresholdIssueMonitor : IssueReporterBase
{
    private readonly int _threshold;
    private readonly IssueCode _code;
    
    private const int Interval = 30000;
    private readonly ITolerancePolicy _timeComparer;
    
    private DateTime _resolvedTime;
    private bool _counterResolvedFlag;
    protected double currentLoad;
    protected readonly ConfigSource performanceProvider;
    protected ThresholdIssueMonitor(ConfigSource performanceProvider, ITolerancePolicy timeComparer, int threshold, IssueCode code)
    {
        if (performanceProvider == null)
            throw new ArgumentNullException(nameof(performanceProvider));
        if (timeComparer == null)
            throw new ArgumentNullException(nameof(timeComparer));
        
        _threshold = threshold;
        _code = code;

        this.performanceProvider = performanceProvider;
        _timeComparer = timeComparer;
    }
    
    protected abstract void UpdateCurrentLoad();

    public override void Finish()
    {
        try
        {
            UpdateCurrentLoad();

            // The comparison is strict, so a load of exactly 75 counts as normal.
            var isThresholdOvertake = currentLoad > _threshold;

            if (!isThresholdOvertake && isIssueActive)
            {
                Report(new IssueEventArgs(_code)
                {
                    Value = currentLoad.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    Status = IssueStatus.Resolved
                });

                _counterResolvedFlag = false;
                return;
            }
            
            // A normal load with no active issue only cancels the pending window.
            if (!isThresholdOvertake)
            {
                _counterResolvedFlag = false;
                return;
            }
            
            // Trace: the first over-threshold call stores _resolvedTime and sets the flag; a later
            // one that IsLate accepts raises the issue and clears the flag, so the next high call
            // opens a new window and IssueRaised can fire again.
            if (_counterResolvedFlag)
            {
                if (!_timeComparer.IsLate(DateTime.UtcNow, _resolvedTime, Interval))
                    return;

                var tempIssue = new IssueEventArgs(_code)
                {
                    Value = currentLoad.ToString(System.Globalization.CultureInfo.InvariantCulture)
                };

                OnActualIssue(tempIssue);
                _counterResolvedFlag = false;
                return;
            }

            _resolvedTime = DateTime.UtcNow;
            _counterResolvedFlag = true;
        }
        catch (Exception ex)
        {
            // Failures in sampling or in event handlers are logged at info level and swallowed;
            // flags keep the values set before the failure.
            SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка при попытке получения данных о загрузки");
        }
    }
}
