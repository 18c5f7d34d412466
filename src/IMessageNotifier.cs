/*
 * Service that sends text messages, optionally with an integer code; the text defaults to empty.
 */
using Gardalor;

public interface IMessageNotifier : IService {
    void SendMessage(string message = "");

    void SendMessage(int code, string message = "");
}
