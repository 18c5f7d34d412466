/*
 * Service that publishes a message, optionally with an integer code. The message defaults to an
 * empty string.
 */
using Gardalor;

public interface IMessagePublisher : IService
{
    void Publish(string message = "");
    void Publish(int code, string message = "");
}
