/*
 * Authenticates using a checker and a notifier, and gives back connection settings through an out
 * parameter.
 */
using System;

public interface IAuthenticator : IDisposable
{
    bool Authenticate(IAuthorizationChecker authorizationChecker, IIssueNotifier issueNotifier, ServerConnectionSettings authorizationParams, out ConnectionSettings credentials);
}
