/*
 * Disposable request processor named by a service name. Validation returns an exception object,
 * and the logger, parameters and anti-flooder are set separately.
 */
using System;

public interface IRequestProcessor2 : IDisposable
{
	string ServiceName { get; }
	Gardalor.IMcLogger Logger3 { get; set; }
	void ProcessRequest(IServerRequestInfo request);
	Exception ValidateRequest(IServerRequestInfo request);
	void SetParameters(IUserHolder parameters);
	void SetAntiFlooder(IValueStorage antiFlooder);
}
