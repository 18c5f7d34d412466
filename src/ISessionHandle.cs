/*
 * Disposable session that is also an issue notifier and exposes EndSession.
 */
using System;
using Autofac;
using Gardalor;
using Gardalor.ClientServer;

public interface ISessionHandle : IDisposable, IIssueNotifier
{
    void EndSession();
}
