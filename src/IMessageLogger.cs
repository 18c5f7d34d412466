/*
 * Logging service that takes a message, empty by default, with an optional integer code.
 */
using Gardalor;

public interface IMessageLogger : IService
{
    void Log(string message = "");

    void Log(int code, string message = "");
}
