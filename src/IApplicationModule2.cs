/*
 * Module contract that takes a service locator in Construct, a message logger in Run, and has a
 * Release call.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IApplicationModule2
{
    void Construct(IServiceLocator serviceLocator);

    void Run(IMessageLogger appTerminator);

    void Release();
}
#pragma warning restore 1591
