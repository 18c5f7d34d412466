/*
 * A service that sends a notification, optionally with a numeric code; the message defaults to an
 * empty string.
 */
using Gardalor;

public interface IMessageNotifier : IService
{
    void Notify(string message = "");

    void Notify(int code, string message = "");
}
