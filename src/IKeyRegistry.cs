/*
 * Service that registers string keys, checks whether a key is registered, and raises an event when
 * a key expires.
 */
using Gardalor;

public interface IKeyRegistry : IService
{
    void RegisterKey(string key);
    bool IsKeyRegistered(string key);
    event System.Action<string> keyExpired;
}
