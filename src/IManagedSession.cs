/*
 * Disposable session that also exposes IIssueEvents and can be ended with Finish.
 */
using System;

public interface IManagedSession : IDisposable, IIssueEvents
{
    void Finish();
}
