/*
 * Handles commands given as JSON strings asynchronously, with an initialize step and an
 * asynchronous release step.
 */
using System.Threading.Tasks;

public interface ICommandProcessor
{
    void Initialize();
    Task ProcessCommandAsync(string commandJsonStr);
    Task ReleaseAsync();
}
