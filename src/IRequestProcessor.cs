/*
 * Disposable handler for one named request kind. It validates a request, returning an exception
 * rather than throwing, and processes the request. It also accepts user context, an anti-flooder
 * and a settable logger.
 */
using System;

using Gardalor;

public interface IRequestProcessor : IDisposable
{
	string RequestName
	{
		get;
	}

	IMcLogger Logger3
	{
		get;
		set;
	}

	void ProcessRequest(IConnectionDescriptor request);

	Exception ValidateRequest(IConnectionDescriptor request);

	void SetParameters(IUserContext parameters);

	void SetAntiFlooder(IAntiFlooder antiFlooder);
}
