// Stand-in for the outside report framework library (namespace ApplicationFrame). Its only callers,
// src/Gardalor/Action_/ReportAction.cs and MailSendScheduledReportAction.cs, name the namespace in a using
// line. The types they use are the program's own (IScheduledReportSettings, MailInfo, the ...ForSend
// settings: named elsewhere without this namespace) or show no sign of coming from it (ReportPeriod, under
// the using of Gardalor.ScheduledReports.Common; SmtpServersProvider, built from the program's CommonConfig),
// so the stand-in has no members to hold.
namespace ApplicationFrame
{
    public static class ReportFramework
    {
    }
}
