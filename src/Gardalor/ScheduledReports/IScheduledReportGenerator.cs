using System.Threading;
using System.Threading.Tasks;

namespace Gardalor.ScheduledReports
{
    /// <summary>
    /// Implemented by an analyst that makes scheduled reports; the engine matches it to an action
    /// by the GUID of the analyst's type.
    /// </summary>
    public interface IScheduledReportGenerator
    {
        Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings settings, CancellationToken token);
    }
}
