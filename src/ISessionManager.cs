using System;

public interface ISessionManager : IDisposable
{
    /// <summary>
    /// Sessions are selected by the type argument, not by id. RemoveSession and ReleaseSession
    /// below act on one session id each.
    /// </summary>
    void CloseSessions<T>();
    void RemoveSession(Guid sessionId);
    void ReleaseSession(Guid sessionId);
    void ResetSessions();
}
