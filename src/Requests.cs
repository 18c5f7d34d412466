/*
 * Request handling contracts: a registry adds typed or named handlers, a dispatcher executes
 * requests and finds processors by name, and each handler validates, configures and processes a
 * request.
 */
using System;
using Gardalor;

public interface IHandlerRegistry
{
    void RegisterHandler<T>() where T : IRequestHandler;
    void ProcessCommand(AssemblyReference reference);
    void RegisterNamedHandler<T>(string name) where T : ICommand;
}

public interface IRequestDispatcher : IService
{
    IRequestHandler ExecuteRequest<T>(T request) where T : IServerConnectionInfo;
    ICommand GetRequestProcessor(string name);
}

public interface IRequestHandler : IDisposable
{
    string RequestName { get; }
    IMcLogger Logger { get; set; }
    void ProcessRequest(IServerConnectionInfo request);
    /// <summary>
    /// Returns the problem as an Exception value instead of throwing, so the caller decides what to
    /// do with it.
    /// </summary>
    Exception ValidateRequest(IServerConnectionInfo request);
    void SetParameters(IUserContext parameters);
    void SetAntiFlooder(IStringSettingsStore antiFlooder);
}
