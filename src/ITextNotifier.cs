/*
 * Text notification service with an optional integer code, where the message defaults to an empty
 * string.
 */
using Gardalor;

public interface ITextNotifier : IService
{
    void Notify(string message = "");

    void Notify(int code, string message = "");
}
