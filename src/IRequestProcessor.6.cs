/*
 * Named, disposable request handler. ValidateRequest reports problems as a returned Exception,
 * ProcessRequest handles the request, and the logger, parameters and anti-flooder are supplied by
 * setters.
 */
using System;
using Gardalor;

public interface IRequestProcessor : IDisposable
{
    string Name { get; }
    IMcLogger Logger { get; set; }
    void ProcessRequest(IServerConnectionInfo request);
    Exception ValidateRequest(IServerConnectionInfo request);
    void SetParameters(IMappingOptions parameters);
    void SetAntiFlooder(IPathValidator antiFlooder);
}
