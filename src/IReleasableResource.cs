/*
 * Disposable issue notifier that offers a Check operation.
 */
using System;

public interface IReleasableResource : IDisposable, IIssueNotifier
{
    void Check();
}
