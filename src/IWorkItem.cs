/*
 * Disposable, issue-notifying unit of work that is run by calling Execute.
 */
using System;

public interface IWorkItem : IDisposable, IIssueNotifier
{
    void Execute();
}
