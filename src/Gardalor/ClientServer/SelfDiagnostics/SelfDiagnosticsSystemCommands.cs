/*
 * Two requests to the self-diagnostics service: one fetches the current issues, the other asks for
 * one issue to be removed by force. Both pass Guid.Empty as the channel id, so neither is bound to
 * a channel.
 */
using System;
using Gardalor.SelfDiagnostics;

namespace Gardalor.ClientServer.SelfDiagnostics
{
    /// <summary>
    /// Запрос на принудительное снятие с учета сбоя системы самодиагностики
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SelfDiagnosticsForceRemoveIssueRequest : CommandRequest
    {
        /// <summary>
        /// A public field rather than a property; it holds the issue to remove and is set from the
        /// constructor.
        /// </summary>
        public SelfDiagnosticsIssue SelfDiagnosticsIssue;

        public SelfDiagnosticsForceRemoveIssueRequest(ServerUrls serverUrls, SelfDiagnosticsIssue selfDiagnosticsIssue, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            SelfDiagnosticsIssue = selfDiagnosticsIssue;
        }
    }
    [Serializable]
    [GardalorSerializable]
    public class SelfDiagnosticsGetIssuesRequest : SingleObjectRequest
    {
        public SelfDiagnosticsGetIssuesRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }

}
