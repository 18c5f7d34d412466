/*
 * Disposable issue notifier that also exposes an explicit Release method.
 */
using System;

public interface IReleasableMessage : IDisposable, IIssueNotifier
{
    void Release();
}
