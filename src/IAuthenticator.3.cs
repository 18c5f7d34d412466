/*
 * Disposable authenticator that, given an authorizer, an issue notifier and parameters, returns a
 * bool and yields credentials through an out parameter.
 */
using System;

public interface IAuthenticator : IDisposable
{
    bool Authenticate(IAuthorizer authorizationChecker,
        IEventSource issueNotifier, AuthorizationParams authorizationParams,
        out ChannelEntry credentials);
}
