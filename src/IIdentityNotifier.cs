/*
 * Notifier contract that raises IdentityChanged and passes a Guid to its subscribers.
 */
using System;

public interface IIdentityNotifier
{
    event Action<Guid> IdentityChanged;
}
