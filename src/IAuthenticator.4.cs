/*
 * Disposable authenticator whose single call returns success as a bool and credentials through an
 * out parameter.
 */
using System;
using Gardalor.ClientServer;
using Gardalor.Config;

public interface IAuthenticator : IDisposable
{
    bool Authenticate(IAuthorizer authorizationChecker, IIssueNotifier issueNotifier, AuthorizationParams authorizationParams, out ClientCredentials credentials);
}
