/*
 * Per-client view: connection options, user name, user Guid and credentials, plus SendEvent for
 * CoreEvent values.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IClientSession
{
    ClientConnectionInfo Options { get; }
    void SendEvent( CoreEvent ev );
    String UserName { get; }
    System.Guid UserId { get; }
    AuthInfo Credentials { get; }
}
