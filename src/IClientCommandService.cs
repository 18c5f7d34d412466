/*
 * Service that sends a client command described by an ActivationContext.
 */
using Gardalor;

public interface IClientCommandService : IService
{
    void SendClientCommand(ActivationContext context);
}
