/*
 * Disposable resource that can notify about issues and whose work starts with Run.
 */
using System;

public interface IRunnableResource : IDisposable, IIssueNotifier
{
    void Run();
}
