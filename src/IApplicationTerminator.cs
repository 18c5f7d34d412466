/*
 * Service contract for ending the application, optionally with an exit code; the reason defaults
 * to empty.
 */
using Gardalor;

public interface IApplicationTerminator : IService
{
    void Terminate(string reason = "");
    void Terminate(int exitCode, string reason = "");
}
