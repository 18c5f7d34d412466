/*
 * Service that starts, stops and looks up command processors by session Guid.
 */
using System;
using Gardalor;

public interface IAnalystSessionManager : IService
{
    void Start();
    void Stop();
    bool TryGetSession(Guid sessionId, out IAnalystCommandProcessor session);
}
