/*
 * Service contract that shows a message, optionally with a code. The message defaults to empty.
 */
namespace Gardalor
{
    public interface IMessageDisplay : Gardalor.IService
    {
        void ShowMessage(string message = "");
        void ShowMessage(int code, string message = "");
    }
}
