/*
 * Returns an async work queue from a method named GetEventHandler.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IEventHandlerFactory
{
    IAsyncWorkQueue GetEventHandler();
}
#pragma warning restore 1591
