/*
 * Service that shows a message, with or without a code; the message argument is optional in both
 * overloads.
 */
using Gardalor;

public interface IMessageBoxService : IService
{
    void Show(string message = "");

    void Show(int code, string message = "");
}
