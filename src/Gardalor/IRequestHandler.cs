/*
 * Contract that runs server requests returning a typed result, and commands returning nothing.
 */
namespace Gardalor
{
    public interface IRequestHandler
    {
        T ExecuteRequest<T>(Gardalor.ClientServer.ServerRequest request);
        void ExecuteCommand(Gardalor.ClientServer.CommandRequest request);
    }
}
