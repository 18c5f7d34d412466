/*
 * Runs a CommandRequest through its single method.
 */
#region

using Gardalor.Hardware.Actuators;
using Gardalor.Projection2d;

#endregion

public interface ICommandExecutor
{
    void ExcecuteCommand(CommandRequest command);
}
