using System;

namespace Gardalor.ClientServer.RemoteClientControl
{
    /// <summary>
    /// Команда удаленного управления: проверяет свои аргументы и выполняется в переданном контексте,
    /// на целевом сервере или у клиента.
    /// </summary>
    [Serializable, GardalorSerializable]
    public abstract class CommandProcessorBase
    {
        public abstract bool ValidateArguments();

        public abstract object Execute(ILoggerProvider executionContext);

        /// <summary>
        /// Выполняется ли команда на целевом сервере (иначе - у клиента).
        /// </summary>
        public abstract bool ExecuteOnTargetServer { get; }
    }
}
