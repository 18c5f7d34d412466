/*
 * Disposable, named request processor with a settable Logger2; it validates and processes
 * IServerConnectionInfo requests and takes context parameters and an anti-flooder text storage.
 */
using System;

public interface IRequestProcessor : IDisposable
{
    string ProcessorName { get; }
    Gardalor.IMcLogger Logger2 { get; set; }
    void ProcessRequest(IServerConnectionInfo request);
    Exception ValidateRequest(IServerConnectionInfo request);
    void SetParameters(IRequestContext parameters);
    void SetAntiFlooder(ITextStorage antiFlooder);
}
