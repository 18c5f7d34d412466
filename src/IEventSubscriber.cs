/*
 * Disposable contract for removing subscriptions by type or id, closing a session, or clearing
 * all.
 */
using System;

public interface IEventSubscriber : IDisposable
{
	void UnsubscribeAllOfType<T>();

	void UnsubscribeById(Guid subscriptionId);

	void CloseSession(Guid sessionId);

	void ClearAllSubscriptions();
}
