/*
 * Host lifecycle contract, declared as Construct with a service locator, Run with a terminator,
 * then Release.
 */
using Gardalor;

public interface IApplicationHost {
	void Construct(IServiceLocator serviceLocator);
	void Run(IAppTerminator appTerminator);
	void Release();
}
