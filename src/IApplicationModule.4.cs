/*
 * Module contract with three lifecycle steps: Construct from a service locator, Run with a
 * terminating notifier, and Release.
 */
using Gardalor;

public interface IApplicationModule
{
	void Construct(IServiceLocator serviceLocator);

	void Run(ITextNotifier appTerminator);

	void Release();
}
