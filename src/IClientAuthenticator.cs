/*
 * A disposable authenticator that works with a checker and an issue notifier, returning
 * credentials through an out parameter.
 */
using System;

public interface IClientAuthenticator : IDisposable
{
    bool Authenticate(IAuthorizationChecker authorizationChecker, IIssueEvents issueNotifier, AuthorizationParams authorizationParams, out ServerConnection credentials);
}
