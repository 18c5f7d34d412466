/*
 * Service that sends status messages, with or without a numeric code.
 */
using Gardalor;

public interface IStatusNotifier : IService
{
    void SendMessage(string message = "");

    void SendMessage(int code, string message = "");
}
