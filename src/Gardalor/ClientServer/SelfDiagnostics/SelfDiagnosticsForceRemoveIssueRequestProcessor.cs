namespace Gardalor.ClientServer.SelfDiagnostics
{
    /// <summary>
    /// Принудительно снимает с учета сбой самодиагностики: the issue the client names is removed
    /// from the server's issue registry (ISelfDiagnosticsReporter2.SetIssueStatus, the forced removal).
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true, CanExecuteWhenIncorrectState = true)]
    public class SelfDiagnosticsForceRemoveIssueRequestProcessor : RequestProcessor<SelfDiagnosticsForceRemoveIssueRequest>
    {
        private readonly ISelfDiagnosticsReporter2 _issueRegistry;

        public SelfDiagnosticsForceRemoveIssueRequestProcessor(ISelfDiagnosticsReporter2 issueRegistry)
        {
            _issueRegistry = issueRegistry;
        }

        public override string ToString()
        {
            return "SelfDiagnosticsForceRemoveIssueRequestProcessor";
        }

        protected override void ProcessRequestInternal(SelfDiagnosticsForceRemoveIssueRequest request)
        {
            var issue = request.SelfDiagnosticsIssue.ToInternalIssue();
            // An issue of no declared code converts to nothing, and the registry holds none such.
            if (issue != null)
            {
                _issueRegistry.SetIssueStatus(issue.IssueCode, issue.Initiator, issue.Status);
            }
        }
    }
}
