/*
 * Single-method contract that runs an IEventCommand through ExcecuteCommand.
 */
using Gardalor.IpDevices;

public interface ICommandExecutor
{
    void ExcecuteCommand(IEventCommand command);
}
