/*
 * Raises events when a self-diagnostics issue is raised and when it is cleared.
 */
using System.Security.Cryptography;

public interface IEventSource
{
    event SelfDiagnosticsIssueHandler IssueRaised;
    event SelfDiagnosticsIssueHandler IssueCleared;
}
