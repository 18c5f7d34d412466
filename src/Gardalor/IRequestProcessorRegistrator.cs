/*
 * Declares registration of request processors, either one type at a time or all from an assembly,
 * and of command processors under a command name.
 */
using ActiveDirectoryAuthentication;

namespace Gardalor
{
    public interface IRequestProcessorRegistrator
    {
        void RegisterRequestProcessor<TRequestProcessorType>() where TRequestProcessorType : IRequestProcessor;
        void RegisterAllRequestProcessorsFromAssembly(IGardalorAssembly gardalorAssembly);
        void RegisterCommandProcessor<TCommandProcessorType>(string commandName) where TCommandProcessorType : ICommandProcessor;
    }
}
