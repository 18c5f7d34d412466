/*
 * Initializes, processes commands given as JSON strings, and releases asynchronously.
 */
using System.Threading.Tasks;

public interface ICommandProcessor
{
    void Initialize();
    Task ProcessCommandAsync(string commandJsonStr);
    Task ReleaseAsync();
}
