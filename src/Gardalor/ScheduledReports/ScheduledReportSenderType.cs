/*
 * Kinds of scheduled report delivery: by mail or to a file.
 */
namespace Gardalor.ScheduledReports
{
    public enum ScheduledReportSenderType
    {
        Mail,
        File
    }
}
