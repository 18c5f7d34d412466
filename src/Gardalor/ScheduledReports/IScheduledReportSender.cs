/*
 * Sends a scheduled report result asynchronously and cancellably, using settings of the
 * contravariant type T.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Gardalor.ScheduledReports
{
    public interface IScheduledReportSender<in T> where T : IScheduledReportSettingsForSend
    {
        Task Send(IScheduledReportResult report, T settingsForSend, CancellationToken token);
    }
}
