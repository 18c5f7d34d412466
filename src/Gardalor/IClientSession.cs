/*
 * Partial contract for a client session: its request context, user name and session id, plus a way
 * to send it a CoreEvent.
 */
using System;

using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    public partial interface IClientSession
    {
        RequestInfo Context { get; }
        void SendEvent(CoreEvent ev);
        string UserName { get; }
        Guid SessionId { get; }
    }
}
