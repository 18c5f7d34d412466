using System;
using Gardalor;

public interface IRequestRouter : IService
{
    /// <summary>
    /// The processor is chosen from the request object; lookup by name returns a different
    /// interface type.
    /// </summary>
    IRequestProcessor GetProcessor<T>(T request) where T : IServerConfig;
    ICommandHandler FindProcessorByName(String name);
}
