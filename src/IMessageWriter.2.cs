/*
 * Service that writes a message, with an overload that also takes an integer code.
 */
using Gardalor;

public interface IMessageWriter : IService
{
    void WriteMessage(string message = "");
    void WriteMessage(int code, string message = "");
}
