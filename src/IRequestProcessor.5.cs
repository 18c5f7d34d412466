/*
 * Disposable request processor whose ValidateRequest returns an Exception value rather than a
 * bool; the logger, the parameters and the anti-flood whitelist are injected through setters.
 */
using Gardalor;
using System;

public interface IRequestProcessor : IDisposable
{
    string RequestName { get; }
    IMcLogger Logger { get; set; }
    void ProcessRequest( IServerConnection request );
    Exception ValidateRequest( IServerConnection request );
    void SetParameters( IRequestContext parameters );
    void SetAntiFlooder( IWhitelist antiFlooder );
}
