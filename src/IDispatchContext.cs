using System.Threading;

/// <summary>
/// Dispatcher
/// </summary>
public interface IDispatchContext
{
    /// <summary>
    /// Two Notify overloads: one with no argument and one tagged with a place string.
    /// </summary>
    void Notify();
    
    void Notify(string place);

    void Flush();

    /// <summary>
    /// Post on sync context
    /// </summary>
    void PostToContext(SendOrPostCallback pCallback, object pArg);
}
