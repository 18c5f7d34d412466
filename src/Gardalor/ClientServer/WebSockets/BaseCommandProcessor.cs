using System.Threading.Tasks;

namespace Gardalor.ClientServer.WebSockets
{
    /// <summary>
    /// Базовый обработчик команд.
    /// </summary>
    public abstract class BaseCommandProcessor<T> : ICommandProcessor where T : BaseClientCommand
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        protected BaseCommandProcessor(ISocketSession connectionController,
            IWebSocketCommandBuilder commandResponseFactory)
        {
            // The session and response builder are fixed at construction and exposed read-only to
            // subclasses.
            ConnectionController = connectionController;
            CommandResponseFactory = commandResponseFactory;
        }

        /// <summary>
        /// Действия для инициализации обработчика команд.
        /// </summary>
        public virtual void Initialize()
        {
            
        }

        /// <summary>
        /// Освобождает ресурсы перед теромоздом.
        /// </summary>
        public virtual Task ReleaseAsync()
        {
            // The default release has nothing to free and returns an already completed task.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Обработать json-строку с командой.
        /// </summary>
        /// <param name="commandJsonStr">Json-строка с командой.</param>
        /// <returns>Задача.</returns>
        public Task ProcessCommandAsync(string commandJsonStr)
        {
            // The raw JSON is turned into the command type this processor handles, then passed to
            // the typed overload, which subclasses implement.
            var command = JsonHelper.DeserializeJson<T>(commandJsonStr);
            return ProcessCommandAsync(command);
        }

        /// <summary>
        /// Обработать команду.
        /// </summary>
        /// <param name="command">Команда.</param>
        /// <returns>Задача.</returns>
        protected abstract Task ProcessCommandAsync(T command);

        /// <summary>
        /// Подключение клиента.
        /// </summary>
        protected ISocketSession ConnectionController { get; }

        /// <summary>
        /// Фабрика ответов на команды.
        /// </summary>
        protected IWebSocketCommandBuilder CommandResponseFactory { get; }
    }
}
