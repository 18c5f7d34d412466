/*
 * Disposable handler contract that validates a request by returning an Exception, processes it,
 * and takes parameters, an anti-flooder store and a settable logger.
 */
using System;
using Gardalor;

public interface IRequestHandler : IDisposable
{
	string RequestName { get; }
	IMcLogger Logger { get; set; }
	void ProcessRequest(IChannelInfo request);
	Exception ValidateRequest(IChannelInfo request);
	void SetParameters(IRequestContext parameters);
	void SetAntiFlooder(IStringStore antiFlooder);
}
