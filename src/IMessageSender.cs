/*
 * Service that sends messages, optionally with an int code; the message defaults to empty.
 */
using Gardalor;

public interface IMessageSender : IService
{
    void SendMessage(string message = "");
    void SendMessage(int code, string message = "");
}
