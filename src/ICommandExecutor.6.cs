/// <summary>
/// Contract that takes a ServerCommand through ExcecuteCommand and returns nothing.
/// </summary>
public interface ICommandExecutor
{
    void ExcecuteCommand(ServerCommand command);
}
