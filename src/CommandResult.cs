/*
 * Handler that takes commands as JSON strings, with synchronous setup and asynchronous release.
 */
using System.Threading.Tasks;

public interface CommandResult
{
    Task ProcessCommandAsync(string commandJsonStr);
    void Initialize();
    Task ReleaseAsync();
}
