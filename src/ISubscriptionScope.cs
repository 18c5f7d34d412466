using System;

/// <summary>
/// Subscription lifetime: handlers registered here are tied to the scope, so disposing it ends
/// them.
/// </summary>
public interface ISubscriptionScope : IDisposable
{
    void RegisterHandler<T>();
    void Unsubscribe(Guid id);
    void Remove(Guid id);
    void Clear();
}
