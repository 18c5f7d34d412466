using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.SelfDiagnostics;

namespace Gardalor.ClientServer.SelfDiagnostics
{
    /// <summary>
    /// Отдает сбои самодиагностики сервера: the issues of the server's issue registry (the
    /// DefaultConfigurator registered as ISelfDiagnosticsReporter2), in their published form.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true, CanExecuteWhenIncorrectState = true)]
    public class SelfDiagnosticsGetIssuesRequestProcessor : SingleObjectRequestProcessor<SelfDiagnosticsGetIssuesRequest, List<SelfDiagnosticsIssue>>
    {
        private readonly IssueRegistryBase _issueRegistry;

        public SelfDiagnosticsGetIssuesRequestProcessor(ISelfDiagnosticsReporter2 issueRegistry)
        {
            _issueRegistry = (IssueRegistryBase)issueRegistry;
        }

        public override string ToString()
        {
            return "SelfDiagnosticsGetIssuesRequestProcessor";
        }

        protected override List<SelfDiagnosticsIssue> ProcessAndGetResult(SelfDiagnosticsGetIssuesRequest request)
        {
            var issues = new List<SelfDiagnosticsIssue>();
            foreach (var issue in _issueRegistry.GetIssues().ToList())
            {
                // The internal-only codes (a crashed application, a service that has not answered, ...)
                // have no published form, so they stay on the server.
                try
                {
                    issues.Add(issue.ToSelfDiagnosticsIssue());
                }
                catch (InvalidOperationException)
                {
                }
            }
            return issues;
        }
    }
}
